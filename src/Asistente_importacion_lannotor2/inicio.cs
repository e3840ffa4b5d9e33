using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Asistente_importacion_lannotor2
{
	/// <summary>
	/// Summary description for inicio.
	/// </summary>
	public class inicio : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		public inicio()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The form is minimized and kept off the taskbar. It only hosts the wizard and closes once
		/// rutina returns.
		/// </summary>
		private void inicio_Load(object sender, System.EventArgs e)
		{
			rutina();
			Close();
		}

		/// <summary>
		/// Each screen reports salida as 0 to quit, 1 to go forward or 2 to go back. Any other
		/// value ends the wizard. ruta survives going back.
		/// </summary>
		private void rutina()
		{
			String ruta = "";
			Asistente1 asistente1;
			Asistente2 asistente2;
			Asistente3 asistente3;
			Asistente4 asistente4 ;
			while (true) 
			{
				asistente1 = new Asistente1();
				asistente1.ShowDialog();
				int salida = asistente1.salida;
				switch (salida)
				{
					case 0:
						//termina la aplicacion
						this.Close();
						return;
					case 1:
						break;
					default:
						return;
				}
				bool salioPorAtras = false;
				while (!salioPorAtras)
				{
					asistente2 = new Asistente2();
					asistente2.ruta = ruta;							
					asistente2.ShowDialog();
					salida = asistente2.salida;
					switch (salida)
					{
						case 0:
							//termina la aplicacion
							this.Close();
							return;
						case 1:
							// ruta is updated only when the user leaves Asistente2 forward.
							ruta = asistente2.ruta;
							asistente3 = new Asistente3();
							asistente3.ruta = ruta;
							asistente3.ShowDialog();
							salida = asistente3.salida;
							switch (salida)
							{
								case 0:
									//termina la aplicacion
									return;
								// The cleanup screen ends the wizard whatever it reports.
								case 1:
									// limpiar y salir dle asistente
									asistente4 = new Asistente4();
									asistente4.ShowDialog();
									this.Close();
									return;
								// Going back from Asistente3 reopens Asistente2 with the same
								// ruta.
								case 2:
									//ir atras
									break;
								default:
									return;
							}
							break;
						// Leaves the inner loop so the outer loop shows Asistente1 again. ruta is
						// kept.
						case 2:
							salioPorAtras = true;
							break;
						default:
							return;
					}
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// inicio
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(316, 226);
			this.Name = "inicio";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "inicio";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Load += new System.EventHandler(this.inicio_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
