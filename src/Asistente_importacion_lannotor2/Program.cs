using System;
using System.Windows.Forms;

namespace Asistente_importacion_lannotor2
{
	static class Program
	{
		/// <summary>
		/// inicio hosts the wizard: its Load walks through the screens and then closes it.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			try
			{
				Application.Run(new inicio());
			}
			catch (ObjectDisposedException)
			{
				// Mono makes the form visible after Load, and inicio has already closed itself in
				// Load when the wizard ended.
			}
		}
	}
}
