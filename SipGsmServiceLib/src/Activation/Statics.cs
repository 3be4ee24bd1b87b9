using System;
using System.Windows.Forms;

using Microsoft.Win32;
using System.Diagnostics;
using System.Management;

using System.Drawing;

namespace SipGsmServiceLib.Activation
{
	public class Statics
	{
		public const byte Alpha = 55;

		public const byte ShadowAlpha = 20;

		/// <summary>
		/// Конструктор
		/// </summary>
		private Statics()
		{
		}


		/// <summary>
		/// смешивает цвета с некоторым коэффициентом смешивания
		/// </summary>
		/// <param name="color1"></param>
		/// <param name="color2"></param>
		/// <param name="alpha"></param>
		/// <returns></returns>
		public static Color ColorMix(Color color1, Color color2, float alpha)
		{
			// Alpha weights color1: 1 gives color1, 0 gives color2, 0.5 averages them, e.g. R 200
			// and 100 give 150.
			byte A = (byte)(color1.A * alpha + color2.A * (1 - alpha));
			byte R = (byte)(color1.R * alpha + color2.R * (1 - alpha));
			byte G = (byte)(color1.G * alpha + color2.G * (1 - alpha));
			byte B = (byte)(color1.B * alpha + color2.B * (1 - alpha));
			return Color.FromArgb(A, R, G, B);
		}

        /// <summary>
        /// запускает на исполнение страницу по адресу link
        /// </summary>
        /// <param name="link">одрес интернет</param>
        public static void BrowseWeb(string link)
        {
            try
            {
                Process process = new Process();
                // Starting a link through the shell opens it in the default handler.
                process.StartInfo.FileName = link;
                process.StartInfo.Verb = "Open";
                process.Start();
            }
            catch (Exception ex)
            {
                // Any start failure is swallowed, so the method never throws.
                ex.ToString();
            }
        }

		/// <summary>
		/// полное имя папки, где лежит экзе-шник
		/// </summary>
		public static string WorkDir
		{
			get
			{
                return m_WorkDir;
			}
			set
			{
                m_WorkDir = value;
			}
		}

        /// <summary>
        /// Empty until a caller sets it.
        /// </summary>
        private static string m_WorkDir = "";
	}
}
