using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using CADWebCam;
using CADWebCamHK;
using Luxand;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CADWebCamTests
{
    const string Rosto = "/usr/share/doc/facedetect/examples/grace_hopper_512x512.jpg";
    static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CADWebCam.exe");

    // Runs the start on a UI thread of its own, as Program.Main runs it, and hands every open form
    // to olha each 200 ms. The thread keeps the quit message of Application.Exit from the others.
    static void NaTela(Action inicio, Action<Form> olha)
    {
        // Wait fails the test when the start has not returned within a minute, for example when a
        // form stays open and its message loop never ends.
        Assert.True(Task.Factory.StartNew(() =>
        {
            // This Forms timer ticks only while this thread pumps messages, so olha runs only
            // inside the message loops that inicio enters, such as Application.Run or a modal
            // message box.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The open forms are copied first because olha may close one, which would change
                // OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    olha(form);
            };
            timer.Start();
            inicio();
            timer.Stop();
        }, TaskCreationOptions.LongRunning).Wait(60000), "the start did not end");
    }

    // Closes each message box that the start opens (Mono's MessageBoxForm), and keeps its text.
    static List<string> Caixas(Action inicio)
    {
        List<string> textos = new List<string>();
        NaTela(inicio, form =>
        {
            if (form.GetType().Name == "MessageBoxForm")
            {
                textos.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                form.Close();
            }
        });
        return textos;
    }

    static void Main(params string[] args)
    {
        // The argument array is wrapped once more so that it fills Main's single string[]
        // parameter. An exception thrown inside Main reaches the test wrapped in
        // TargetInvocationException.
        typeof(CADWebCamForm).Assembly.GetType("CADWebCam.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
    }

    static Control Controle(Form form, string nome)
    {
        return form.Controls.Find(nome, true)[0];
    }

    // The photo at the given side, loaded as the RTSP branch of Form1_Shown loads a frame.
    static int Carrega(int lado)
    {
        using (Bitmap foto = new Bitmap(Image.FromFile(Rosto), lado, lado))
        {
            BitmapData dados = foto.LockBits(new Rectangle(0, 0, lado, lado), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            // The buffer holds whole rows with any padding, and the stride is passed as scanLine
            // so the stub skips that padding. At side 256 the stride is 768 bytes, exactly three
            // per pixel.
            byte[] buffer = new byte[dados.Stride * lado];
            Marshal.Copy(dados.Scan0, buffer, 0, buffer.Length);
            foto.UnlockBits(dados);
            int imagem = 0;
            FSDK.LoadImageFromBuffer(ref imagem, buffer, lado, lado, dados.Stride, FSDK.FSDK_IMAGEMODE.FSDK_IMAGE_COLOR_24BIT);
            return imagem;
        }
    }

    static int PortaLivre()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int porta = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return porta;
    }

    [Fact]
    public void SemParametrosMostraErro()
    {
        Assert.Equal(new[] { "Necessário Parametros de Inicialização!" }, Caixas(() => Main()));
    }

    [Fact]
    public void LeitorQueNaoRespondeAoPing()
    {
        File.WriteAllText("/proc/sys/net/ipv4/icmp_echo_ignore_all", "1");
        try
        {
            Assert.Equal(new[] { "Não foi possível se conectar ao Leitor!" }, Caixas(() => Main("127.0.0.1")));
        }
        finally
        {
            File.WriteAllText("/proc/sys/net/ipv4/icmp_echo_ignore_all", "0");
        }
    }

    [Fact]
    public void LeitorHikvisionTiraFoto()
    {
        // The form saves FTWEBCAM.jpg into the current directory, so the test works in the temp
        // folder and removes any old copy that could pass the check below.
        Environment.CurrentDirectory = Path.GetTempPath();
        File.Delete("FTWEBCAM.jpg");
        List<string> botao = new List<string>();
        using (HttpListener leitor = new HttpListener())
        {
            // The form's URL names no port, so the fake reader must listen on HTTP's default port
            // 80.
            leitor.Prefixes.Add("http://127.0.0.1:80/ISAPI/");
            leitor.Start();
            // Every request is answered, with the photo only on the snapshot path and an empty
            // body elsewhere. The loop stops only when disposing the listener makes GetContext
            // throw.
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext pedido = leitor.GetContext();
                    if (pedido.Request.Url.AbsolutePath == "/ISAPI/Streaming/channels/101/picture")
                    {
                        byte[] foto = File.ReadAllBytes(Rosto);
                        pedido.Response.OutputStream.Write(foto, 0, foto.Length);
                    }
                    pedido.Response.Close();
                }
            });
            // The button is clicked at the first look after a tick has enabled it, and the click
            // saves the photo and closes the form, which lets Main return.
            NaTela(() => Main("127.0.0.1"), form =>
            {
                if (Controle(form, "btnTiraFoto").Enabled)
                    ((Button)Controle(form, "btnTiraFoto")).PerformClick();
            });
        }
        using (Image foto = Image.FromFile("FTWEBCAM.jpg"))
            Assert.Equal(new Size(512, 512), foto.Size);

        // The listener is gone now, so every tick fails. The fifth look, about a second in, comes
        // after at least one failed 500 ms tick, and closing the form there ends Main.
        NaTela(() => Main("127.0.0.1"), form =>
        {
            botao.Add(Controle(form, "btnTiraFoto").Text);
            if (botao.Count == 5)
                form.Close();
        });
        Assert.Equal("Não foi possível se conectar ao Leitor!", botao.Last());
    }

    // Widths: 216 px at 512, 108 px at 256, over 480 px at 1200.
    [Theory]
    [InlineData(512, "-")]
    [InlineData(256, "APROXIME mais o Rosto da Camera!")]
    [InlineData(1200, "AFASTE mais o Rosto da Camera!")]
    public void TamanhoDoRosto(int lado, string aviso)
    {
        CADWebCamForm form = new CADWebCamForm(new[] { "0" });
        // The text is preset so the test can tell whether the size check rewrote it; at side 512
        // it stays "-".
        Controle(form, "btnTiraFoto").Text = "-";
        int tracker = 0;
        FSDK.CreateTracker(ref tracker);
        long quantos = 0;
        long[] ids = null;
        // A 2048-byte ID buffer gives the stub an array of 2048 / 8 = 256 longs, which
        // Array.Resize then cuts to the face count.
        FSDK.FeedFrame(tracker, 0, Carrega(lado), ref quantos, ref ids, 2048);
        Array.Resize(ref ids, (int)quantos);
        Assert.Single(ids);
        Assert.Equal(aviso == "-", form.VerificaFaceTamanhoMinimo(ref ids, tracker));
        Assert.Equal(aviso, Controle(form, "btnTiraFoto").Text);
    }

    [Fact]
    public void EnviaCadaRostoAoServidor()
    {
        string url = "http://127.0.0.1:" + PortaLivre() + "/passagem/";
        using (HttpListener servidor = new HttpListener())
        {
            servidor.Prefixes.Add(url);
            servidor.Start();
            Task<string> recebido = Task.Run(() =>
            {
                HttpListenerContext pedido = servidor.GetContext();
                string corpo = new StreamReader(pedido.Request.InputStream).ReadToEnd();
                pedido.Response.Close();
                return corpo;
            });
            FSDK.CImage imagem = new FSDK.CImage(Carrega(512));

            // With only four arguments nothing reaches the server within a second. The still
            // pending task then takes the request from the second call, whose fifth argument is
            // 42.
            new CADWebCamForm(new[] { "0", "S", "S", url }).EnviaPassagemParaCADServer(1, imagem);
            Assert.False(recebido.Wait(1000));

            new CADWebCamForm(new[] { "0", "S", "S", url, "42" }).EnviaPassagemParaCADServer(1, imagem);
            Assert.True(recebido.Wait(5000));
            JObject passagem = JObject.Parse(recebido.Result);
            Assert.Equal("42", (string)passagem["seqcomponente"]);
            Assert.NotEmpty(Convert.FromBase64String((string)passagem["template"]));
            // The photo sent is 480 wide and 640 high, though the image handed over is a 512
            // square.
            using (Image foto = Image.FromStream(new MemoryStream(Convert.FromBase64String((string)passagem["foto64"]))))
                Assert.Equal(new Size(480, 640), foto.Size);
        }
    }

    class FormCarregado : CADWebCamForm
    {
        // Raises Load as Mono's Form does, which catches the error of CenterToScreen on the form
        // that the licence refusal has closed.
        public FormCarregado(string[] args) : base(args)
        {
            try
            {
                OnLoad(EventArgs.Empty);
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }

    // Form1_Load: the licence check refuses, then the thread count is set from args[5]; a webcam
    // index with no webcam ends the handler at its box.
    [Theory]
    [InlineData("rtsp://127.0.0.1:1/cam", "3", 3)]
    [InlineData("0", "x", 1, "Webcam não foi detectada!")]
    public void LicencaRecusadaENumeroDeThreads(string camera, string threads, int esperado, params string[] depois)
    {
        // The licence box comes first, followed by any boxes given in depois.
        Assert.Equal(new[] { "Please run the License Key Wizard (Start - Luxand - FaceSDK - License Key Wizard)" }.Concat(depois),
            Caixas(() => new FormCarregado(new[] { camera, "S", "N", "", "", threads }).Dispose()));
        int numThreads = 0;
        FSDK.GetNumThreads(ref numThreads);
        Assert.Equal(esperado, numThreads);
    }

    // Started as the access-control system starts it: the licence box, then the form closes, the
    // webcam that Form1_Shown opened is freed and the program ends.
    [Fact]
    public void ProgramaTerminaAposALicenca()
    {
        ProcessStartInfo inicio = new ProcessStartInfo("mono", "\"" + Exe + "\" 0") { UseShellExecute = false };
        inicio.EnvironmentVariables["FSDKCAM_SOURCE"] = Rosto;
        using (Process programa = Process.Start(inicio))
        {
            // xdotool waits for the licence error window and presses Return on it, dismissing the
            // box so the program can go on.
            Process.Start(new ProcessStartInfo("xdotool", "search --sync --name \"Error activating FaceSDK\" key Return") { UseShellExecute = false }).WaitForExit(30000);
            Assert.True(programa.WaitForExit(30000));
            Assert.Equal(0, programa.ExitCode);
        }
        // No ffmpeg process may be left, so the one decoding the webcam must have ended along with
        // the program.
        Assert.Empty(Process.GetProcessesByName("ffmpeg"));
    }
}
