// Stand-in for Luxand FaceSDK (a commercial library that no registry serves here), holding only
// the members that CADWebCam calls. Faces are found by Debian's facedetect (OpenCV); the licence
// check refuses every key.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Luxand
{
    public static class FSDK
    {
        public const int FSDKE_OK = 0;
        public const int FSDKE_FAILED = -1;
        public const int FSDKE_NOT_ACTIVATED = -2;
        public const int FSDKE_INVALID_ARGUMENT = -3;

        public enum FSDK_IMAGEMODE { FSDK_IMAGE_COLOR_24BIT }

        public struct TFacePosition
        {
            public int xc, yc, w;
        }

        class Tracker
        {
            public Dictionary<long, TFacePosition> Faces = new Dictionary<long, TFacePosition>();
            public long NextID = 1;
        }

        static readonly Dictionary<int, Bitmap> images = new Dictionary<int, Bitmap>();
        static readonly Dictionary<int, Tracker> trackers = new Dictionary<int, Tracker>();
        static int nextHandle = 1;
        static int numThreads = 1;

        // The licence check: no key is valid for the stand-in.
        public static int ActivateLibrary(string licenseKey)
        {
            return FSDKE_NOT_ACTIVATED;
        }

        public static int InitializeLibrary()
        {
            return FSDKE_OK;
        }

        public static int GetNumThreads(ref int num)
        {
            num = numThreads;
            return FSDKE_OK;
        }

        /// <summary>
        /// This only stores the count for GetNumThreads, since detection here always runs one
        /// facedetect process per call, whereas Luxand's setting sets how many threads its own
        /// detection uses.
        /// </summary>
        public static int SetNumThreads(int num)
        {
            if (num < 1)
                return FSDKE_INVALID_ARGUMENT;
            numThreads = num;
            return FSDKE_OK;
        }

        static int Add<T>(Dictionary<int, T> table, T item)
        {
            lock (table)
            {
                table[nextHandle] = item;
                return nextHandle++;
            }
        }

        internal static Bitmap GetBitmap(int handle)
        {
            lock (images)
                return images[handle];
        }

        public static int LoadImageFromBuffer(ref int image, byte[] buffer, int width, int height, int scanLine, FSDK_IMAGEMODE imageMode)
        {
            // imageMode is ignored and rows are always read as 24-bit, whereas Luxand also accepts
            // 8-bit grey and 32-bit buffers.
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            for (int y = 0; y < height; y++)
                Marshal.Copy(buffer, y * scanLine, data.Scan0 + y * data.Stride, width * 3);
            bitmap.UnlockBits(data);
            image = Add(images, bitmap);
            return FSDKE_OK;
        }

        // Hands the image to facedetect, which prints "x y w h" for each face.
        static TFacePosition[] DetectFaces(Bitmap bitmap, string options)
        {
            string file = Path.Combine(Path.GetTempPath(), "fsdk-" + Guid.NewGuid() + ".bmp");
            bitmap.Save(file, ImageFormat.Bmp);
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("facedetect", options + " \"" + file + "\"");
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                List<TFacePosition> faces = new List<TFacePosition>();
                using (Process process = Process.Start(info))
                {
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null)
                    {
                        string[] v = line.Split(' ');
                        TFacePosition face = new TFacePosition();
                        face.w = int.Parse(v[2]);
                        face.xc = int.Parse(v[0]) + face.w / 2;
                        face.yc = int.Parse(v[1]) + int.Parse(v[3]) / 2;
                        faces.Add(face);
                    }
                    process.WaitForExit();
                }
                return faces.ToArray();
            }
            finally
            {
                File.Delete(file);
            }
        }

        public static int CreateTracker(ref int tracker)
        {
            tracker = Add(trackers, new Tracker());
            return FSDKE_OK;
        }

        // Reads a "Name=value;" list; errpos is where an entry can't be read.
        public static int SetTrackerMultipleParameters(int tracker, string parameters, ref int errpos)
        {
            // Only the Name=value shape is checked and the values are then dropped, unlike Luxand,
            // which applies each parameter to the tracker.
            errpos = 0;
            int position = 0;
            foreach (string entry in parameters.Split(';'))
            {
                if (entry.Trim() != "" && entry.IndexOf('=') < 1)
                {
                    errpos = position;
                    return FSDKE_INVALID_ARGUMENT;
                }
                position += entry.Length + 1;
            }
            return trackers.ContainsKey(tracker) ? FSDKE_OK : FSDKE_INVALID_ARGUMENT;
        }

        // A face keeps its ID while its centre stays within half its width of its last place.
        public static int FeedFrame(int tracker, long cameraIdx, int image, ref long faceCount, ref long[] ids, long sizeofIDs)
        {
            // cameraIdx is ignored, and because t.Faces is replaced each frame, a face that leaves
            // and comes back gets a new ID, whereas Luxand's tracker memory can give a returning
            // face its old ID.
            Tracker t = trackers[tracker];
            Dictionary<long, TFacePosition> faces = new Dictionary<long, TFacePosition>();
            foreach (TFacePosition face in DetectFaces(GetBitmap(image), ""))
            {
                long id = 0;
                foreach (KeyValuePair<long, TFacePosition> last in t.Faces)
                {
                    if (!faces.ContainsKey(last.Key) && Math.Abs(last.Value.xc - face.xc) <= last.Value.w / 2 && Math.Abs(last.Value.yc - face.yc) <= last.Value.w / 2)
                    {
                        id = last.Key;
                        break;
                    }
                }
                faces[id == 0 ? t.NextID++ : id] = face;
            }
            t.Faces = faces;
            ids = new long[sizeofIDs / sizeof(long)];
            faceCount = Math.Min(faces.Count, ids.Length);
            faces.Keys.CopyTo(ids, 0);
            return FSDKE_OK;
        }

        public static int GetTrackerFacePosition(int tracker, long cameraIdx, long id, ref TFacePosition facePosition)
        {
            return trackers[tracker].Faces.TryGetValue(id, out facePosition) ? FSDKE_OK : FSDKE_INVALID_ARGUMENT;
        }

        public static int FreeTracker(int tracker)
        {
            lock (trackers)
                return trackers.Remove(tracker) ? FSDKE_OK : FSDKE_INVALID_ARGUMENT;
        }

        public class CImage
        {
            public int ImageHandle { get; private set; }

            public CImage(int imageHandle)
            {
                ImageHandle = imageHandle;
            }

            ~CImage()
            {
                Bitmap bitmap;
                lock (images)
                    if (images.TryGetValue(ImageHandle, out bitmap) && images.Remove(ImageHandle))
                        bitmap.Dispose();
            }

            public Image ToCLRImage()
            {
                return new Bitmap(GetBitmap(ImageHandle));
            }

            // The corners are inclusive; what lies outside the image is black.
            public CImage CopyRect(int x1, int y1, int x2, int y2)
            {
                Bitmap source = GetBitmap(ImageHandle);
                Bitmap copy = new Bitmap(x2 - x1 + 1, y2 - y1 + 1, PixelFormat.Format24bppRgb);
                using (Graphics graphics = Graphics.FromImage(copy))
                {
                    graphics.Clear(Color.Black);
                    graphics.DrawImage(source, new Rectangle(-x1, -y1, source.Width, source.Height));
                }
                return new CImage(Add(images, copy));
            }

            // w is 0 when no face is found.
            public TFacePosition DetectFace()
            {
                TFacePosition[] faces = DetectFaces(GetBitmap(ImageHandle), "--biggest");
                return faces.Length > 0 ? faces[0] : new TFacePosition();
            }

            public TFacePosition[] DetectMultipleFaces()
            {
                return DetectFaces(GetBitmap(ImageHandle), "");
            }

            // The template is the face's square, as 16x16 grey levels.
            public byte[] GetFaceTemplateInRegion(ref TFacePosition facePosition)
            {
                byte[] template = new byte[256];
                using (Bitmap small = new Bitmap(16, 16))
                {
                    using (Graphics graphics = Graphics.FromImage(small))
                        graphics.DrawImage(GetBitmap(ImageHandle), new Rectangle(0, 0, 16, 16), new Rectangle(facePosition.xc - facePosition.w / 2, facePosition.yc - facePosition.w / 2, facePosition.w, facePosition.w), GraphicsUnit.Pixel);
                    for (int i = 0; i < template.Length; i++)
                    {
                        Color c = small.GetPixel(i % 16, i / 16);
                        template[i] = (byte)((c.R + c.G + c.B) / 3);
                    }
                }
                return template;
            }
        }
    }
}
