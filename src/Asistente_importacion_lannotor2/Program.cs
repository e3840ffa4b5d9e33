using System;
using System.Windows.Forms;

namespace Asistente_importacion_lannotor2
{
	static class Program
	{
		/// <summary>
		/// inicio aloja el asistente: su Load lo recorre pantalla a pantalla y luego se cierra.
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
				// Mono hace visible el formulario después de Load, y inicio ya se ha cerrado en
				// Load al terminar el asistente.
			}
		}
	}
}
