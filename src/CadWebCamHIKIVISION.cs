/*
 * Each timer tick fetches a snapshot over HTTP from the reader's ISAPI picture path and shows it.
 * The result of the latest fetch decides whether the button can be pressed. The constructor's
 * address string is pasted in as the host part of that URL.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace CADWebCamHK
{
    /// <summary>
    /// Mostra a foto do leitor HIKVISION, lida de novo a cada meio segundo; "Tirar Foto" grava a
    /// foto mostrada como FTWEBCAM.jpg e fecha o programa.
    /// </summary>
    public partial class CadWebCamHIKIVISION : Form
    {
        string ArgEnderecoLeitor = "";

        public CadWebCamHIKIVISION(string enderecoLeitor)
        {
            ArgEnderecoLeitor = enderecoLeitor;
            InitializeComponent();
        }

        private void timerFoto_Tick(object sender, EventArgs e)
        {
            try
            {
                HttpWebRequest Request = (HttpWebRequest)HttpWebRequest.Create("http://" + ArgEnderecoLeitor + "/ISAPI/Streaming/channels/101/picture");
                Request.Credentials = new NetworkCredential("<USERNAME>", "<PASSWORD>");
                Request.Timeout = 1000;

                using (WebResponse Response = Request.GetResponse())
                using (MemoryStream ms = new MemoryStream())
                {
                    Response.GetResponseStream().CopyTo(ms);
                    // Image.FromStream needs its stream kept open for the image's whole life, so
                    // the picture is copied into a new Bitmap before the MemoryStream is disposed.
                    pictureBox1.Image = new Bitmap(Image.FromStream(ms));
                }
                btnTiraFoto.Text = "Tirar Foto";
                btnTiraFoto.Enabled = true;
            }
            catch
            {
                // Any failure, such as the one-second timeout, an HTTP error or a body that isn't
                // an image, lands here, and the next tick tries again.
                btnTiraFoto.Enabled = false;
                btnTiraFoto.Text = "Não foi possível se conectar ao Leitor!";
            }
        }

        private void btnTiraFoto_Click(object sender, EventArgs e)
        {
            timerFoto.Stop();
            pictureBox1.Image.Save("FTWEBCAM.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            this.Close();
        }
    }
}
