/*
 * Chooses the form from the first argument. An IP address that answers a ping opens
 * CadWebCamHIKIVISION with that address alone; any other value, such as a camera index or an RTSP
 * link, opens CADWebCamForm with all arguments.
 */
using CADWebCamHK;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace CADWebCam
{
    static class Program
    {
        /// <summary>
        /// Single digits are rejected first because IPAddress.TryParse accepts a bare number,
        /// reading "1" as 0.0.0.1. A two-digit value such as "10" is not in the list and still
        /// parses as an address.
        /// </summary>
        private static bool IsIPAddress(string ipAddress)
        {
            bool result = false;
            if (ipAddress == "0" || ipAddress == "1" ||  ipAddress == "2" || ipAddress == "3" || ipAddress == "4" || ipAddress == "5" || ipAddress == "6" || ipAddress == "7" || ipAddress == "8" || ipAddress == "9")
            {
                return false;
            }
            try
            {
                IPAddress address;
                result = IPAddress.TryParse(ipAddress, out address);
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Waits up to 500 ms for a reply; only PingException is caught and turns into false.
        /// </summary>
        public static bool PingHost(string nameOrAddress)
        {
            bool pingable = false;
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                PingReply reply = pinger.Send(nameOrAddress, 500);
                pingable = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                if (pinger != null)
                {
                    pinger.Dispose();
                }
            }

            return pingable;
        }


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Without arguments, it returns before any form is created.
            if (args.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("Necessário Parametros de Inicialização!", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // An address that does not answer the ping shows a message and starts no form.
            if (IsIPAddress(args[0]) == true)
            {
                if (PingHost(args[0]) == true)
                {
                    Application.Run(new CadWebCamHIKIVISION(args[0]));
                }
                else
                {
                    MessageBox.Show("Não foi possível se conectar ao Leitor!");
                }
            }
            else
            {
                Application.Run(new CADWebCamForm(args));
            }
            
        }
    }
}
