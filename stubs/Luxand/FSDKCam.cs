// Stand-in for Luxand FaceSDK's webcam and RTSP capture (devices): frames are decoded by Debian's
// ffmpeg. The one webcam shows what the environment variable FSDKCAM_SOURCE names: an image or
// video file, looped, or a V4L2 device (/dev/video*); unset, there is no webcam.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Luxand
{
    // One ffmpeg process writing PPM frames; a thread keeps the latest one, as 24-bit BGR rows.
    class FFmpegCamera
    {
        readonly Process process;
        byte[] frame;
        int width, height;
        bool ended;

        public FFmpegCamera(string input)
        {
            ProcessStartInfo info = new ProcessStartInfo("ffmpeg", "-nostdin -v quiet " + input + " -f image2pipe -c:v ppm -pix_fmt rgb24 -");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            process = Process.Start(info);
            new Thread(Read) { IsBackground = true }.Start();
        }

        static string Token(Stream stream)
        {
            StringBuilder token = new StringBuilder();
            int c;
            while ((c = stream.ReadByte()) > ' ')
                token.Append((char)c);
            if (c < 0)
                throw new EndOfStreamException();
            return token.ToString();
        }

        void Read()
        {
            Stream stream = process.StandardOutput.BaseStream;
            try
            {
                while (Token(stream) == "P6")
                {
                    int w = int.Parse(Token(stream)), h = int.Parse(Token(stream));
                    Token(stream);
                    byte[] data = new byte[w * h * 3];
                    for (int n, read = 0; read < data.Length; read += n)
                        if ((n = stream.Read(data, read, data.Length - read)) == 0)
                            throw new EndOfStreamException();
                    for (int i = 0; i < data.Length; i += 3)
                    {
                        byte red = data[i];
                        data[i] = data[i + 2];
                        data[i + 2] = red;
                    }
                    lock (this)
                    {
                        frame = data;
                        width = w;
                        height = h;
                        Monitor.PulseAll(this);
                    }
                }
            }
            catch (EndOfStreamException)
            {
            }
            lock (this)
            {
                ended = true;
                Monitor.PulseAll(this);
            }
        }

        // Waits up to the given time for the first frame, unless ffmpeg has ended.
        public bool Grab(int milliseconds, out byte[] data, out int w, out int h)
        {
            lock (this)
            {
                if (frame == null && !ended)
                    Monitor.Wait(this, milliseconds);
                data = frame;
                w = width;
                h = height;
                return frame != null;
            }
        }

        public void Close()
        {
            try
            {
                process.Kill();
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }

    public static class FSDKCam
    {
        public struct VideoFormatInfo
        {
            public int Width, Height;
        }

        internal static readonly Dictionary<int, FFmpegCamera> cameras = new Dictionary<int, FFmpegCamera>();
        static int nextHandle = 1;

        // Opens the input and waits for its first frame; FSDKE_FAILED when none comes in time.
        internal static int Open(string input, int seconds, ref int cameraHandle)
        {
            FFmpegCamera camera = new FFmpegCamera(input);
            byte[] data;
            int w, h;
            if (!camera.Grab(seconds * 1000, out data, out w, out h))
            {
                camera.Close();
                return FSDK.FSDKE_FAILED;
            }
            cameraHandle = nextHandle++;
            cameras[cameraHandle] = camera;
            return FSDK.FSDKE_OK;
        }

        static string Input(string cameraName)
        {
            return (cameraName.StartsWith("/dev/") ? "-f v4l2" : "-stream_loop -1 -re") + " -i \"" + cameraName + "\"";
        }

        /// <summary>
        /// This does nothing and always succeeds, since each camera here is its own ffmpeg process
        /// started when it is opened or its formats are listed, whereas Luxand sets up its capture
        /// system here.
        /// </summary>
        public static int InitializeCapturing()
        {
            return FSDK.FSDKE_OK;
        }

        public static int GetCameraList(out string[] cameraList, out int cameraCount)
        {
            string source = Environment.GetEnvironmentVariable("FSDKCAM_SOURCE");
            cameraList = string.IsNullOrEmpty(source) ? new string[0] : new string[] { source };
            cameraCount = cameraList.Length;
            return FSDK.FSDKE_OK;
        }

        // The one format is the size of the source's frames.
        public static int GetVideoFormatList(ref string cameraName, ref VideoFormatInfo[] videoFormatList, ref int videoFormatCount)
        {
            // A separate ffmpeg is started just to read one frame's size, waiting up to 10
            // seconds, whereas Luxand lists every format the device offers.
            FFmpegCamera camera = new FFmpegCamera(Input(cameraName));
            byte[] data;
            VideoFormatInfo format = new VideoFormatInfo();
            bool found = camera.Grab(10000, out data, out format.Width, out format.Height);
            camera.Close();
            videoFormatList = found ? new VideoFormatInfo[] { format } : new VideoFormatInfo[0];
            videoFormatCount = videoFormatList.Length;
            return found ? FSDK.FSDKE_OK : FSDK.FSDKE_FAILED;
        }

        public static int OpenVideoCamera(ref string cameraName, ref int cameraHandle)
        {
            if (cameraName == null)
                return FSDK.FSDKE_INVALID_ARGUMENT;
            return Open(Input(cameraName), 10, ref cameraHandle);
        }

        public static int GrabFrame(int cameraHandle, ref int image)
        {
            byte[] data;
            int w, h;
            // An unopened handle throws KeyNotFoundException here rather than giving back an error
            // code as Luxand does.
            if (!cameras[cameraHandle].Grab(1000, out data, out w, out h))
                return FSDK.FSDKE_FAILED;
            return FSDK.LoadImageFromBuffer(ref image, data, w, h, w * 3, FSDK.FSDK_IMAGEMODE.FSDK_IMAGE_COLOR_24BIT);
        }

        // Closes webcam and RTSP handles alike.
        public static int CloseVideoCamera(int cameraHandle)
        {
            FFmpegCamera camera;
            if (!cameras.TryGetValue(cameraHandle, out camera))
                return FSDK.FSDKE_INVALID_ARGUMENT;
            camera.Close();
            cameras.Remove(cameraHandle);
            return FSDK.FSDKE_OK;
        }

        public static int FinalizeCapturing()
        {
            foreach (FFmpegCamera camera in cameras.Values)
                camera.Close();
            cameras.Clear();
            return FSDK.FSDKE_OK;
        }
    }

    public static class FSDKCam_RTSP
    {
        public static int Init()
        {
            return FSDK.FSDKE_OK;
        }

        // Fails when no frame comes within the given seconds.
        public static int OpenCamera(string link, int timeoutSeconds, ref int cameraHandle)
        {
            return FSDKCam.Open("-i \"" + link + "\"", timeoutSeconds, ref cameraHandle);
        }

        public static int GrabFrame(int cameraHandle, ref byte[] data, ref int width, ref int height, ref int stride)
        {
            if (!FSDKCam.cameras[cameraHandle].Grab(1000, out data, out width, out height))
                return FSDK.FSDKE_FAILED;
            stride = width * 3;
            return FSDK.FSDKE_OK;
        }
    }
}
