/*
 * Shows a live face-tracking view from a local webcam or an RTSP stream. In photo mode it saves a
 * cropped face to FTWEBCAM.jpg; in recognition mode it posts face templates and crops to a web
 * service. The constructor copies positional arguments into fields. Form1_Load activates and
 * initializes the SDK, picks the camera and sizes the window. Form1_Shown creates a tracker, opens
 * the camera through button1_Click and then runs the frame loop on the UI thread, pumping messages
 * with Application.DoEvents. Flags such as needClose, tirarFoto and CameraOpened are shared
 * between that loop and the event handlers, and needClose ends the loop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using Luxand;


namespace CADWebCam
{
    public partial class CADWebCamForm : Form
    {
        /// <summary>
        /// Webcam name taken from the camera list in Form1_Load by the index argument, then passed
        /// by ref to OpenVideoCamera.
        /// </summary>
        string cameraName;
        /// <summary>
        /// Set by FormClosing, by a saved photo or by a failed webcam open; the loop in Form1_Shown
        /// stops on its next pass once it is true.
        /// </summary>
        bool needClose;
        /// <summary>
        /// Set at the end of button1_Click; frames are grabbed only while it is true, and final
        /// cleanup runs only if it was set.
        /// </summary>
        bool CameraOpened;
        /// <summary>
        /// For webcams this is set on the first loop pass; for RTSP it stays false until more than
        /// one second has passed since dhCamOpen.
        /// </summary>
        bool tempoOK;
        DateTime dhCamOpen;
        /// <summary>
        /// Time of the last send batch; EnviaPassagemParaCADServer does nothing until more than 250
        /// ms have passed since it.
        /// </summary>
        DateTime dhUltimoEnvioTemplate;
        /// <summary>
        /// Raised by btnTiraFoto_Click and read by the frame loop; cleared after a save or after
        /// the several-faces warning.
        /// </summary>
        bool tirarFoto;
        /// <summary>
        /// True when the address argument parses as an integer camera index; otherwise the address
        /// is opened as an RTSP link.
        /// </summary>
        bool isWebCam;
        /// <summary>
        /// Latest frame converted to a Bitmap, with the face rectangles drawn on it, shown in
        /// pictureBox1.
        /// </summary>
        Image frameImage;

        /// <summary>
        /// Filled from args[0] to args[4] in the constructor; the S/N flags are compared literally
        /// with "S" and "N".
        /// </summary>
        string ArgAddress = "";
        string ArgFaceRec = "";
        string ArgSeqComponente = "";
        string ArgReconhecerFace = "";
        string ArgMetodoPassagemLuxSDK = "";

        /// <summary>
        /// Bounds on the tracked face width in pixels; outside them no photo is allowed, and the
        /// minimum also picks a green or red rectangle.
        /// </summary>
        int gTamanhoMinFace = 150;
        int gTamanhoMaxFace = 480;

        /// <summary>
        /// From args[5]; zero means the SDK is set to one thread.
        /// </summary>
        int gNumThreads;
        /// <summary>
        /// Set when a frame grab fails; the next Paint of pictureBox1 fills it with white and
        /// resets the flag.
        /// </summary>
        bool clearImage = false;
        /// <summary>
        /// Handle from OpenVideoCamera or FSDKCam_RTSP.OpenCamera, used for every GrabFrame and for
        /// closing.
        /// </summary>
        int cameraHandle;
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Returns false only when exactly one face is tracked and its width is outside the min/max
        /// bounds; zero or several ids return true without touching the label. For one face, the
        /// tracker position of arrIDs[0] gives the width. For example, w=120 against a minimum of
        /// 150 disables the button with the "move closer" text. Likewise, w=500 above 480 asks to
        /// move back. At w=300 it returns true and the caller enables the button.
        /// </summary>
        public bool VerificaFaceTamanhoMinimo(ref long[] arrIDs, int tracker)
        {
            bool podeTirarFoto = true;
            if (arrIDs.Length == 1)
            {

                Luxand.FSDK.TFacePosition oFace = new Luxand.FSDK.TFacePosition();
                Luxand.FSDK.GetTrackerFacePosition(tracker, 0, arrIDs[0], ref oFace);

                lbTamanhoRosto.Text = "Tamanho Face [" + oFace.w.ToString() + "] / Tamanho Face Min[" + gTamanhoMinFace + "] Max[" + gTamanhoMaxFace + "]";
                lbTamanhoRosto.Refresh();

                if (oFace.w < gTamanhoMinFace)
                {
                    btnTiraFoto.Enabled = false;
                    btnTiraFoto.Text = "APROXIME mais o Rosto da Camera!";
                    podeTirarFoto = false;
                }
                else
                if (oFace.w > gTamanhoMaxFace)
                {
                    btnTiraFoto.Enabled = false;
                    btnTiraFoto.Text = "AFASTE mais o Rosto da Camera!";
                    podeTirarFoto = false;
                }

            }
            return podeTirarFoto;

        }


        /// <summary>
        /// Runs at most once per 250 ms, and calls inside that window change nothing. The faces are
        /// detected again on the full image: DetectMultipleFaces when the tracker counted several,
        /// a single DetectFace otherwise. For each usable position, the face template and a face
        /// crop are Base64-encoded and posted as JSON. With faceCount 0 it only shows the no-face
        /// text.
        /// </summary>
        public void EnviaPassagemParaCADServer(long faceCount, Luxand.FSDK.CImage image)
        {
            if (DateTime.Now.Subtract(dhUltimoEnvioTemplate).TotalMilliseconds > 250)
            {
                // Stamped before the work, so the 250 ms gap counts from the start of this batch,
                // not from its end.
                dhUltimoEnvioTemplate = DateTime.Now;
                Luxand.FSDK.TFacePosition[] positions;
                if (faceCount > 0)
                {
                    btnTiraFoto.Text = "FACE LOCALIZADA! Processando ...";
                    // Repaints the button text before detection and the HTTP calls block the UI
                    // thread.
                    Application.DoEvents();

                    if (faceCount > 1)
                    {
                        positions = image.DetectMultipleFaces();
                    }
                    else
                    {
                        positions = new Luxand.FSDK.TFacePosition[1];
                        positions[0] = image.DetectFace();
                    }

                    foreach (Luxand.FSDK.TFacePosition pos in positions)
                    {
                        // Positions with zero width are skipped, and nothing is sent unless both
                        // the service URL (args[3]) and seqcomponente (args[4]) were given.
                        if ((pos.w != 0) && (ArgMetodoPassagemLuxSDK != "") && (ArgSeqComponente != ""))
                        {


                            try
                            {
                                Luxand.FSDK.TFacePosition faceP = pos;

                                byte[] templateByte = image.GetFaceTemplateInRegion(ref faceP);
                                string templateString = "";

                                templateString = Convert.ToBase64String(templateByte);

                                byte[] imageBytes;


                                string foto64 = "";
                                try
                                {

                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        // The rectangle runs from 240 left to 239 right of the
                                        // face centre and from 320 above to 319 below it. For
                                        // example, xc=400, yc=300 gives corners (160,-20) and
                                        // (639,619). If cropping or encoding throws, foto64 stays
                                        // empty and the template is still sent.
                                        image.CopyRect(pos.xc - 240, pos.yc - 320, pos.xc + 239, pos.yc + 319).ToCLRImage().Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                                        imageBytes = ms.ToArray();
                                    }
                                    foto64 = Convert.ToBase64String(imageBytes);
                                }
                                catch
                                {
                                    foto64 = "";
                                }

                                //<-- Configura o URI de destino
                                Uri oURI = new Uri(ArgMetodoPassagemLuxSDK);

                                //<-- Requisição do WebService
                                HttpWebRequest Request = (HttpWebRequest)HttpWebRequest.Create(oURI);
                                Request.Method = "POST";
                                Request.ContentType = "application/json";
                                // A request that takes longer than 250 ms throws; the outer catch
                                // then skips this face with no retry.
                                Request.Timeout = 250;

                                //<-- Serializa objeto para enviar como parametro no WebService
                                string jsonObjeto = JsonConvert.SerializeObject(new TrataAvisarPassagemLuxSDKClass()
                                {
                                    seqcomponente = ArgSeqComponente,
                                    template = templateString,
                                    foto64 = foto64
                                });

                                //<-- Converte os dados em um array de bytes para gravar no stream no buffer de memoria HTTP
                                byte[] _ByteData = Encoding.UTF8.GetBytes(jsonObjeto);
                                //<-- Tamanho do stream que será gravado
                                Request.ContentLength = _ByteData.Length;

                                // Grava o stream dentro do buffer de memoria HTTP para envio
                                using (Stream Grava_Stream_HTTP = Request.GetRequestStream())
                                {
                                    Grava_Stream_HTTP.Write(_ByteData, 0, _ByteData.Length);
                                    Grava_Stream_HTTP.Close();
                                }

                                //-> Adicionando informacoes de autenticação na requisição
                                NetworkCredential oCredentials = new NetworkCredential("<USERNAME>", "<PASSWORD>");// Constroi e inicializa uma nova instância da classe NetworkCredential

                                CredentialCache oCredCache = new CredentialCache(); //Cria o cache responsável pelas credenciais
                                oCredCache.Add(oURI, "Basic", oCredentials); // Adiciona a credencial ao cache
                                Request.PreAuthenticate = true; // Indica que as credenciais serão enviadas antes da requisicao
                                Request.Credentials = oCredCache; // Adiciona o cache a requisicao


                                // The response body is read to the end but not used; this only
                                // completes the exchange.
                                using (WebResponse Response = Request.GetResponse())
                                {
                                    Stream Recive = Response.GetResponseStream();
                                    StreamReader oStreamRead = new StreamReader(Recive);

                                    var objResposta = oStreamRead.ReadToEnd();
                                    Recive.Close();
                                    Response.Close();
                                }
                            }
                            catch
                            {

                            }


                        }
                    }

                    // Returning here keeps the "face found" text instead of the no-face text
                    // below.
                    return;
                }
                lbTamanhoRosto.Text = "-";
                btnTiraFoto.Text = "Nenhum Rosto Detectado!";
            }
        }

        /// <summary>
        /// Only args[0] is required (Main rejects an empty list); each later argument falls back in
        /// its catch when missing. The defaults are ReconhecerFace "S", FaceRec "N", empty URL and
        /// sequence, and 0 threads; a non-numeric args[5] also gives 0. For example, {"0","N"}
        /// means webcam 0 with automatic saving. InitializeComponent runs last, so the controls
        /// exist before Load.
        /// </summary>
        public CADWebCamForm(string[] args)
        {

            ArgAddress = args[0];
            try
            {
                ArgReconhecerFace = args[1];
            }
            catch
            {
                ArgReconhecerFace = "S";
            }
            try
            {
                ArgFaceRec = args[2];
            }
            catch
            {
                ArgFaceRec = "N";
            }

            try
            {
                ArgMetodoPassagemLuxSDK = args[3];
            }
            catch
            {
                ArgMetodoPassagemLuxSDK = "";
            }

            try
            {
                ArgSeqComponente = args[4];
            }
            catch
            {
                ArgSeqComponente = "";
            }
            try
            {
                gNumThreads = Convert.ToInt32(args[5]);
            }
            catch
            {
                gNumThreads = 0;
            }

            InitializeComponent();
        }




        /// <summary>
        /// JSON body for the service; Json.NET writes the property names exactly as declared, in
        /// lower case.
        /// </summary>
        public class TrataAvisarPassagemLuxSDKClass
        {
            public string seqcomponente { get; set; }
            public string template { get; set; }
            public string foto64 { get; set; }
        }



        /// <summary>
        /// The SDK must be activated and initialized, and RTSP support set up, before any camera
        /// call. Afterwards the thread count is set, the camera is chosen from the address
        /// argument, and the window is sized to the video.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {

            if (Luxand.FSDK.FSDKE_OK != Luxand.FSDK.ActivateLibrary("<FACESDK_LICENSE_KEY>"))
            {
                System.Windows.Forms.MessageBox.Show("Please run the License Key Wizard (Start - Luxand - FaceSDK - License Key Wizard)", "Error activating FaceSDK", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            Luxand.FSDK.InitializeLibrary();
            Luxand.FSDKCam_RTSP.Init();




            int iNumThreads = 0; // prepare
            Luxand.FSDK.GetNumThreads(ref iNumThreads);
            // A non-zero argument sets the thread count; otherwise exactly one thread is used.
            if (gNumThreads != 0)
            {
                iNumThreads = gNumThreads;
            }
            else
            {
                iNumThreads = 1;
            }

            Luxand.FSDK.SetNumThreads(iNumThreads);

            AddressBox.Text = ArgAddress;

            btnTiraFoto.Text = "Aguarde ...";
            btnTiraFoto.Enabled = false;

            int cameraIndex;
            // A numeric address selects a webcam by index; anything else is kept for RTSP, and the
            // window keeps its designer size.
            bool isCameraIndex = Int32.TryParse(AddressBox.Text, out cameraIndex);
            int n;
            Luxand.FSDKCam.VideoFormatInfo[] formatList = null;
            if (isCameraIndex)
            {
                isWebCam = true;
                // enumerate cameras end select one

                Luxand.FSDKCam.InitializeCapturing();

                string[] CamList;
                Luxand.FSDKCam.GetCameraList(out CamList, out n);

                // Requires cameraIndex < n. Exit only queues the shutdown, so the handler returns
                // after the box.
                if (n == 0 || !isCameraIndex || n < cameraIndex + 1)
                {
                    System.Windows.Forms.MessageBox.Show("Webcam não foi detectada!", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                    return;
                }

                cameraName = CamList[cameraIndex];

                // enumerate video formats end select one
                Luxand.FSDKCam.GetVideoFormatList(ref cameraName, ref formatList, ref n);

                // Defaults to the last format when no format is shorter than the screen.
                int nQVGAformat = formatList.Length - 1;

                System.Drawing.Rectangle s = Screen.PrimaryScreen.Bounds;
                // Takes the first listed format whose height is below the primary screen height.
                // For example, on a 1080-pixel screen with formats 1920x1080 then 1280x720, index
                // 1 is chosen.
                for (int i = 0; i < formatList.Length; i++)
                {
                    if (formatList[i].Height < s.Height)
                    {
                        nQVGAformat = i;
                        break;
                    }
                }

                pictureBox1.Width = formatList[nQVGAformat].Width;
                pictureBox1.Height = formatList[nQVGAformat].Height;
                
                // The 48 and 96 pixels leave room for borders, the top label and the bottom
                // button; the title line below subtracts them again to show the video size.
                this.Width = formatList[nQVGAformat].Width + 48;
                this.Height = formatList[nQVGAformat].Height + 96;
            }

            // Centres the waiting label in the window, lifted by the height of the bottom button.
            lbAguarde.Top = (this.Height / 2) - (lbAguarde.Height / 2) - btnTiraFoto.Height;
            lbAguarde.Left = (this.Width / 2) - (lbAguarde.Width / 2);

            // Recognition mode gets its own title, can be minimized and is no longer kept on top.
            if (ArgFaceRec == "S")
            {
                this.Text = "CADFaceCam - SeqComponente [" + ArgSeqComponente + "]";
                this.MinimizeBox = true;
                this.TopMost = false;
                Application.DoEvents();
            }
            this.Text = this.Text + " "+ (this.Width-48).ToString() + "x" + (this.Height - 96).ToString();
            this.CenterToScreen();
        }

        /// <summary>
        /// Only raises the flag; the frame loop sees it on its next pass, releases the camera and
        /// ends the process.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {

            needClose = true;
        }

        /// <summary>
        /// Called directly from Form1_Shown, since the button is hidden and disabled. A webcam is
        /// opened by name; for RTSP, any camera already open is closed before the link in
        /// AddressBox is opened.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Application.DoEvents();
            if (isWebCam)
            {
                if (Luxand.FSDK.FSDKE_OK != Luxand.FSDKCam.OpenVideoCamera(ref cameraName, ref cameraHandle))
                {
                    System.Windows.Forms.MessageBox.Show("Erro ao abrir Webcam!", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    needClose = true;
                    Application.Exit();
                }
            }
            else
            {
                if (CameraOpened && Luxand.FSDK.FSDKE_OK != Luxand.FSDKCam.CloseVideoCamera(cameraHandle))
                {
                    Application.Exit();
                }

                if (Luxand.FSDK.FSDKE_OK != Luxand.FSDKCam_RTSP.OpenCamera(AddressBox.Text, 10, ref cameraHandle))
                {
                    System.Windows.Forms.MessageBox.Show("Erro ao abrir link RTSP da Camera!", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                }
            }


            Application.DoEvents();

            // Reset after opening so that RTSP grabbing waits one second from now and the first
            // send waits 250 ms.
            CameraOpened = true;
            tempoOK = false;
            dhCamOpen = DateTime.Now;
            dhUltimoEnvioTemplate = DateTime.Now;
        }

        /// <summary>
        /// The whole capture loop runs inside this handler, so it returns only through
        /// Environment.Exit; DoEvents keeps the window responsive meanwhile.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            int frameCount = 0;

            int tracker = 0;

            Luxand.FSDK.CreateTracker(ref tracker);
            int errpos = 0;

            // The tracker only finds and follows faces, without recognition, scaling frames to 768
            // pixels wide internally.
            Luxand.FSDK.SetTrackerMultipleParameters(tracker, "RecognizeFaces=false; HandleArbitraryRotations=false; DetermineFaceRotationAngle=true; InternalResizeWidth=768; FaceDetectionThreshold=30;", ref errpos);

            // The camera is opened synchronously before the loop starts.
            button1_Click(button1, null);

            // Id buffers that FeedFrame fills; the webcam and RTSP branches keep separate arrays.
            long[] idsCad = null;
            long[] localids = null;

            while (!needClose)
            {
                // wait for the closing moment
                if (isWebCam && !tempoOK)
                {
                    tempoOK = true;
                }

                if (!tempoOK)
                {
                    if (DateTime.Now.Subtract(dhCamOpen).TotalSeconds > 1)
                    {
                        tempoOK = true;
                    }
                }


                if (CameraOpened && tempoOK)
                {
                    if (isWebCam)
                    {
                        int imageHandle = 0;
                        // A failed grab skips the rest of the pass, including the collection and
                        // DoEvents at the end of the branch.
                        if (Luxand.FSDK.FSDKE_OK != Luxand.FSDKCam.GrabFrame(cameraHandle, ref imageHandle))
                        {
                            clearImage = true;
                            Application.DoEvents();
                            continue;
                        }
                        else
                        {
                            Luxand.FSDK.CImage image = new Luxand.FSDK.CImage(imageHandle);

                            frameCount = 6;
                            if (frameCount <= 5)
                            {
                                frameCount++;
                                frameImage = image.ToCLRImage();

                                pictureBox1.Image = frameImage;
                            }
                            else
                            {
                                frameCount = 0;

                                long id = 0;
                                // FeedFrame writes up to 2048 ids and returns the count in id; the
                                // resize trims the array so that Length is the number of tracked
                                // faces, for example 2 for two people.
                                Luxand.FSDK.FeedFrame(tracker, 0, image.ImageHandle, ref id, ref idsCad, 2048);
                                Array.Resize(ref idsCad, (int)id);
                                Application.DoEvents();
                                frameImage = image.ToCLRImage();

                                Graphics graphics = Graphics.FromImage(frameImage);
                                // In recognition mode no local photo is taken; each frame only
                                // feeds the sender.
                                if (ArgFaceRec == "S")
                                {



                                    EnviaPassagemParaCADServer(id, image);

                                }
                                else if ((idsCad.Length != 0 || (ArgReconhecerFace == "N")))
                                {
                                    if (VerificaFaceTamanhoMinimo(ref idsCad, tracker))
                                    {
                                        btnTiraFoto.Text = "Tirar Foto!";
                                        btnTiraFoto.Enabled = true;

                                        // With ReconhecerFace "N" the photo is saved automatically
                                        // as soon as the size check passes and a face is tracked,
                                        // without waiting for the button.
                                        if ((tirarFoto && idsCad.Length == 1) || (ArgReconhecerFace == "N" && idsCad.Length != 0))
                                        {
                                            btnTiraFoto.Enabled = false;
                                            btnTiraFoto.Text = "Salvando! Aguarde ...";
                                            Application.DoEvents();

                                            //<--- Salva a imagem do rosto
                                            Luxand.FSDK.TFacePosition oFace = new Luxand.FSDK.TFacePosition();
                                            // With several faces in automatic mode, the first
                                            // tracked face is the one saved.
                                            Luxand.FSDK.GetTrackerFacePosition(tracker, 0, idsCad[0], ref oFace);

                                            // The same 480-by-640 window around the face as the
                                            // sender uses; the file goes to the current working
                                            // directory and replaces any earlier one, and
                                            // needClose then ends the program.
                                            image.CopyRect(oFace.xc - 240, oFace.yc - 320, oFace.xc + 239, oFace.yc + 319).ToCLRImage().Save("FTWEBCAM.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);

                                            tirarFoto = false;
                                            needClose = true;
                                        }
                                    }
                                    // The size check returns true for several faces, so this
                                    // check runs whatever the size check answered.
                                    if (tirarFoto && idsCad.Length > 1)
                                    {
                                        tirarFoto = false;
                                        System.Windows.Forms.MessageBox.Show("[" + idsCad.Length.ToString() + "] Rostos Detectados! Por Gentileza reposicione a camera ou a pessoa para ter somente 1 rosto na foto!", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                                else
                                {
                                    lbTamanhoRosto.Text = "-";
                                    btnTiraFoto.Text = "Nenhum Rosto Detectado!";
                                    btnTiraFoto.Enabled = false;
                                }
                                // The square is 1.2w on a side, starting at xc-0.6w and yc-0.5w.
                                // It is centred across the face and sits 0.1w lower. For example,
                                // w=200, xc=320, yc=240 gives a square at (200,140) with side 240.
                                for (int i = 0; i < idsCad.Length; i++)
                                {
                                    Luxand.FSDK.TFacePosition oFace = new Luxand.FSDK.TFacePosition();
                                    Luxand.FSDK.GetTrackerFacePosition(tracker, 0, idsCad[i], ref oFace);

                                    int x1, y1;

                                    x1 = oFace.xc - (int)(oFace.w * 0.6);
                                    y1 = oFace.yc - (int)(oFace.w * 0.5);

                                    if (oFace.w >= gTamanhoMinFace)
                                    {
                                        graphics.DrawRectangle(Pens.LightGreen, x1, y1, (int)(oFace.w * 1.2), (int)(oFace.w * 1.2));
                                    }
                                    else
                                    {
                                        graphics.DrawRectangle(Pens.Red, x1, y1, (int)(oFace.w * 1.2), (int)(oFace.w * 1.2));
                                    }
                                }
                                // Disposed before the bitmap is shown, so drawing is finished when
                                // the picture box paints it.
                                graphics.Dispose();
                                pictureBox1.Image = frameImage;
                                lbAguarde.Text = "";
                            }
                        }
                    }
                    else // RSTP
                    {
                        // The RTSP branch takes a raw 24-bit buffer per frame and loads it into an
                        // SDK image, then follows the same tracking, saving and drawing steps as
                        // the webcam branch.
                        int imageHandle = 0;
                        
                        Byte[] imageData = null;
                            int width = 0;
                            int height = 0;
                            int stride = 0;

                            if (Luxand.FSDK.FSDKE_OK != FSDKCam_RTSP.GrabFrame(cameraHandle, ref imageData, ref width, ref height, ref stride))
                            {
                                clearImage = true;
                                Application.DoEvents();
                                continue;
                            }

                            Luxand.FSDK.LoadImageFromBuffer(ref imageHandle, imageData, width, height, stride, Luxand.FSDK.FSDK_IMAGEMODE.FSDK_IMAGE_COLOR_24BIT);

                        Luxand.FSDK.CImage image = new Luxand.FSDK.CImage(imageHandle);
                        
                        
                        long id = 0;
                        Luxand.FSDK.FeedFrame(tracker, 0, image.ImageHandle, ref id, ref localids, 2048);
                        // Same trimming as in the webcam branch: Length becomes the count returned
                        // in id.
                        Array.Resize(ref localids, (int)id);

                        frameImage = image.ToCLRImage();
                        Graphics graphics = Graphics.FromImage(frameImage);
                        if (ArgFaceRec == "S")
                        {

                            EnviaPassagemParaCADServer(id, image);

                        }
                        else if ((localids.Length != 0 || (ArgReconhecerFace == "N")))
                        {
                            if (VerificaFaceTamanhoMinimo(ref localids, tracker))
                            {
                                btnTiraFoto.Text = "Tirar Foto!";
                                btnTiraFoto.Enabled = true;

                                // Saves on a button press with exactly one face, or automatically
                                // in "N" mode with any face.
                                if ((tirarFoto && localids.Length == 1) || (ArgReconhecerFace == "N" && localids.Length != 0))
                                {
                                    btnTiraFoto.Enabled = false;
                                    btnTiraFoto.Text = "Salvando! Aguarde ...";
                                    Application.DoEvents();

                                    //<--- Salva a imagem do rosto
                                    Luxand.FSDK.TFacePosition oFace = new Luxand.FSDK.TFacePosition();
                                    Luxand.FSDK.GetTrackerFacePosition(tracker, 0, localids[0], ref oFace);

                                    image.CopyRect(oFace.xc - 240, oFace.yc - 320, oFace.xc + 239, oFace.yc + 319).ToCLRImage().Save("FTWEBCAM.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);

                                    tirarFoto = false;
                                    needClose = true;
                                }
                            }
                            if (tirarFoto && localids.Length > 1)
                            {
                                tirarFoto = false;
                                System.Windows.Forms.MessageBox.Show("[" + localids.Length.ToString() + "] Rostos Detectados! Por Gentileza reposicione a camera ou a pessoa para ter somente 1 rosto na foto!", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            lbTamanhoRosto.Text = "-";
                            btnTiraFoto.Text = "Nenhum Rosto Detectado!";
                            btnTiraFoto.Enabled = false;

                        }
                        // Green for faces at or above the minimum width, red below it; the
                        // rectangle geometry matches the webcam branch.
                        for (int i = 0; i < localids.Length; i++)
                        {
                            Luxand.FSDK.TFacePosition oFace = new Luxand.FSDK.TFacePosition();
                            Luxand.FSDK.GetTrackerFacePosition(tracker, 0, localids[i], ref oFace);

                            int x1, y1;

                            x1 = oFace.xc - (int)(oFace.w * 0.6);
                            y1 = oFace.yc - (int)(oFace.w * 0.5);

                            if (oFace.w >= gTamanhoMinFace)
                            {
                                graphics.DrawRectangle(Pens.LightGreen, x1, y1, (int)(oFace.w * 1.2), (int)(oFace.w * 1.2));
                            }
                            else
                            {
                                graphics.DrawRectangle(Pens.Red, x1, y1, (int)(oFace.w * 1.2), (int)(oFace.w * 1.2));
                            }
                        }
                        graphics.Dispose();

                        pictureBox1.Image = frameImage;
                        lbAguarde.Text = "";
                    }


                    // A forced collection each frame reclaims the previous frame's Bitmap and its
                    // GDI resources, since it is not disposed explicitly.
                    System.GC.Collect();
                    // Pumps pending messages such as button clicks and closing, which update
                    // tirarFoto and needClose before the next frame.
                    Application.DoEvents();
                    continue;

                }
            }

            // close everything
            if (CameraOpened)
            {
                // Cleanup runs only if button1_Click reached the point of marking the camera
                // opened.
                Luxand.FSDK.FreeTracker(tracker);
                Luxand.FSDKCam.CloseVideoCamera(cameraHandle);
                Luxand.FSDKCam.FinalizeCapturing();
            }

            // Under Mono a nested loop (DoEvents, a message box) takes the quit message of an
            // earlier Application.Exit, and the program would never end.
            Environment.Exit(0);
        }


        /// <summary>
        /// Only raises the flag; the loop saves on its next processed frame if exactly one face of
        /// allowed size is tracked.
        /// </summary>
        private void btnTiraFoto_Click(object sender, EventArgs e)
        {
            tirarFoto = true;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Console.WriteLine(JsonConvert.SerializeObject(new TrataAvisarPassagemLuxSDKClass()
            {
                seqcomponente = "1",
                template = "asdasdasd"
            }));
        }


        /// <summary>
        /// Clears the picture once after a failed grab, then waits for the next failure to do so
        /// again.
        /// </summary>
        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            if (clearImage == true)
            {
                clearImage = false;
                e.Graphics.Clear(Color.White);
            }
        }
    }
}
