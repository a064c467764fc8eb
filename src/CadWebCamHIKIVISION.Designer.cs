namespace CADWebCamHK
{
    partial class CadWebCamHIKIVISION
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnTiraFoto = new System.Windows.Forms.Button();
            this.timerFoto = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // btnTiraFoto
            // 
            this.btnTiraFoto.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnTiraFoto.Enabled = false;
            this.btnTiraFoto.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTiraFoto.Name = "btnTiraFoto";
            this.btnTiraFoto.Size = new System.Drawing.Size(640, 38);
            this.btnTiraFoto.TabIndex = 1;
            this.btnTiraFoto.Text = "Tirar Foto";
            this.btnTiraFoto.UseVisualStyleBackColor = true;
            this.btnTiraFoto.Click += new System.EventHandler(this.btnTiraFoto_Click);
            // 
            // timerFoto
            // 
            this.timerFoto.Enabled = true;
            this.timerFoto.Interval = 500;
            this.timerFoto.Tick += new System.EventHandler(this.timerFoto_Tick);
            // 
            // CadWebCamHIKIVISION
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 518);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnTiraFoto);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CadWebCamHIKIVISION";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CADWebCam";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnTiraFoto;
        private System.Windows.Forms.Timer timerFoto;
    }
}
