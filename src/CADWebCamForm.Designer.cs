namespace CADWebCam
{
    partial class CADWebCamForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CADWebCamForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button1 = new System.Windows.Forms.Button();
            this.AddressBox = new System.Windows.Forms.TextBox();
            this.adress = new System.Windows.Forms.Label();
            this.lbAguarde = new System.Windows.Forms.Label();
            this.btnTiraFoto = new System.Windows.Forms.Button();
            this.lbTamanhoRosto = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(15, 29);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(890, 472);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // button1
            // 
            this.button1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(801, 576);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.TabStop = false;
            this.button1.Text = "Open";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // AddressBox
            // 
            this.AddressBox.Enabled = false;
            this.AddressBox.Location = new System.Drawing.Point(59, 565);
            this.AddressBox.Name = "AddressBox";
            this.AddressBox.Size = new System.Drawing.Size(736, 20);
            this.AddressBox.TabIndex = 2;
            this.AddressBox.Visible = false;
            // 
            // adress
            // 
            this.adress.AutoSize = true;
            this.adress.Enabled = false;
            this.adress.Location = new System.Drawing.Point(12, 568);
            this.adress.Name = "adress";
            this.adress.Size = new System.Drawing.Size(41, 13);
            this.adress.TabIndex = 3;
            this.adress.Text = "adress:";
            this.adress.Visible = false;
            // 
            // lbAguarde
            // 
            this.lbAguarde.AutoSize = true;
            this.lbAguarde.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbAguarde.Location = new System.Drawing.Point(349, 217);
            this.lbAguarde.Name = "lbAguarde";
            this.lbAguarde.Size = new System.Drawing.Size(214, 46);
            this.lbAguarde.TabIndex = 4;
            this.lbAguarde.Text = "Aguarde ...";
            this.lbAguarde.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnTiraFoto
            // 
            this.btnTiraFoto.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnTiraFoto.Enabled = false;
            this.btnTiraFoto.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTiraFoto.Location = new System.Drawing.Point(0, 503);
            this.btnTiraFoto.Name = "btnTiraFoto";
            this.btnTiraFoto.Size = new System.Drawing.Size(919, 38);
            this.btnTiraFoto.TabIndex = 5;
            this.btnTiraFoto.Text = "Tirar Foto";
            this.btnTiraFoto.UseVisualStyleBackColor = true;
            this.btnTiraFoto.Click += new System.EventHandler(this.btnTiraFoto_Click);
            // 
            // lbTamanhoRosto
            // 
            this.lbTamanhoRosto.BackColor = System.Drawing.SystemColors.Control;
            this.lbTamanhoRosto.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbTamanhoRosto.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTamanhoRosto.Location = new System.Drawing.Point(0, 0);
            this.lbTamanhoRosto.Margin = new System.Windows.Forms.Padding(3);
            this.lbTamanhoRosto.Name = "lbTamanhoRosto";
            this.lbTamanhoRosto.Size = new System.Drawing.Size(919, 25);
            this.lbTamanhoRosto.TabIndex = 6;
            this.lbTamanhoRosto.Text = "-";
            this.lbTamanhoRosto.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CADWebCamForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(919, 541);
            this.Controls.Add(this.lbTamanhoRosto);
            this.Controls.Add(this.btnTiraFoto);
            this.Controls.Add(this.lbAguarde);
            this.Controls.Add(this.adress);
            this.Controls.Add(this.AddressBox);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CADWebCamForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CADWebCam";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox AddressBox;
        private System.Windows.Forms.Label adress;
        private System.Windows.Forms.Label lbAguarde;
        private System.Windows.Forms.Button btnTiraFoto;
        private System.Windows.Forms.Label lbTamanhoRosto;
    }
}
