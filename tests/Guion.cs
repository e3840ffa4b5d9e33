using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Asistente_importacion_lannotor2;
using ICSharpCode.SharpZipLib.Zip;
using Mono.Data.Sqlite;
using Sustitutos;

namespace Pruebas
{
	/// <summary>
	/// Plays the user: a timer looks for an open screen of the kind the next step waits for and acts
	/// on it. The text of each MessageBox it answers is kept.
	/// </summary>
	class Guion : IDisposable
	{
		public List<string> mensajes = new List<string>();
		public List<string> rutas = new List<string>();
		Queue<KeyValuePair<string, Action<Form>>> pasos = new Queue<KeyValuePair<string, Action<Form>>>();
		Timer temporizador = new Timer();
		bool ocupado;

		public Guion()
		{
			temporizador.Interval = 100;
			temporizador.Tick += delegate
			{
				if (ocupado || pasos.Count == 0)
					return;
				foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
				{
					if (f.Visible && f.GetType().Name == pasos.Peek().Key)
					{
						// The step runs outside the tick, so a dialog that it opens still gets ticks.
						Action<Form> paso = pasos.Dequeue().Value;
						ocupado = true;
						f.BeginInvoke((MethodInvoker)delegate
						{
							ocupado = false;
							paso(f);
						});
						return;
					}
				}
			};
			temporizador.Start();
		}

		public Guion Pulsar<T>(string boton) where T : Form
		{
			pasos.Enqueue(new KeyValuePair<string, Action<Form>>(typeof(T).Name, f => Campo<Button>(f, boton).PerformClick()));
			return this;
		}

		/// <summary>
		/// Keeps the path that Asistente2 shows, types another (null keeps it) and presses the button.
		/// </summary>
		public Guion Ruta(string ruta, string boton)
		{
			pasos.Enqueue(new KeyValuePair<string, Action<Form>>("Asistente2", f =>
			{
				TextBox texto = Campo<TextBox>(f, "textBox1");
				rutas.Add(texto.Text);
				texto.Text = ruta ?? texto.Text;
				Campo<Button>(f, boton).PerformClick();
			}));
			return this;
		}

		public Guion Responder(string boton)
		{
			pasos.Enqueue(new KeyValuePair<string, Action<Form>>("MessageBoxForm", f =>
			{
				mensajes.Add(Campo<string>(f, "msgbox_text"));
				foreach (Control c in f.Controls)
					if (c is Button && c.Text == boton)
					{
						((Button)c).PerformClick();
						return;
					}
			}));
			return this;
		}

		/// <summary>
		/// Starts the wizard as Main does and returns when it ends.
		/// </summary>
		public void Programa()
		{
			typeof(inicio).Assembly.EntryPoint.Invoke(null, null);
			// Mono leaves the main form's quit message queued; the next ShowDialog would end at once.
			Application.DoEvents();
		}

		public bool Terminado
		{
			get { return pasos.Count == 0; }
		}

		public static T Campo<T>(object o, string nombre)
		{
			return (T)o.GetType().GetField(nombre, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
		}

		public void Dispose()
		{
			temporizador.Dispose();
		}
	}

	/// <summary>
	/// Test backups, and what the tests read from QUIOSCO.
	/// </summary>
	static class Datos
	{
		static Datos()
		{
			ServidorSql.Datos = Path.Combine(Path.GetTempPath(), "pruebas_lannotor2");
			if (Directory.Exists(ServidorSql.Datos))
				Directory.Delete(ServidorSql.Datos, true);
			Directory.CreateDirectory(ServidorSql.Datos);
		}

		/// <summary>
		/// A zip whose one entry is an SQLite database with the tables of quiosco.sql. With invoices,
		/// it holds two (one with a series, one without) of a client with two addresses.
		/// </summary>
		public static string Zip(bool facturas, string entrada = "BACKUP")
		{
			string carpeta = Path.Combine(ServidorSql.Datos, Guid.NewGuid().ToString());
			Directory.CreateDirectory(carpeta);
			using (SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(carpeta, entrada)))
			{
				c.Open();
				new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "quiosco.sql")), c).ExecuteNonQuery();
				Insertar(c, "[SERIE FACTURACION VENTAS]", 1, "A", "A");
				Insertar(c, "PROVINCIA", 1, "Madrid");
				Insertar(c, "[CODIGO POSTAL]", 1, "28001", "Madrid", 1);
				Insertar(c, "CLIENTE", 1, "Ana O'Brien", "12345678Z", "30 días");
				Insertar(c, "[DIRECCIONES CLIENTE]", 1, 1, 0, "Calle Vieja", "1", null, null, null, 1, 1, null);
				Insertar(c, "[DIRECCIONES CLIENTE]", 2, 1, 1, "Calle Mayor", "5", "B", "2", "A", 1, 1, null);
				Insertar(c, "CABECERA_TICKET_TPV", 1, 7);
				Insertar(c, "[PARAMETROS GENERALES QUIOSCO]", 1, "Quiosco");
				if (facturas)
				{
					Insertar(c, "[CABECERA FACTURA CLIENTE]", 1, 125, 1, 1);
					Insertar(c, "[CABECERA FACTURA CLIENTE]", 2, 126, 1, null);
				}
			}
			string zip = carpeta + ".zip";
			new FastZip().CreateZip(zip, carpeta, false, null);
			return zip;
		}

		static void Insertar(SqliteConnection c, string tabla, params object[] valores)
		{
			SqliteCommand orden = new SqliteCommand("", c);
			string[] nombres = new string[valores.Length];
			for (int i = 0; i < valores.Length; i++)
			{
				nombres[i] = "@p" + i;
				orden.Parameters.Add(new SqliteParameter(nombres[i], valores[i]));
			}
			orden.CommandText = "insert into " + tabla + " values (" + string.Join(", ", nombres) + ")";
			orden.ExecuteNonQuery();
		}

		public static DataTable Leer(string sql)
		{
			return new BdDriver().getDataSetQuery(ref sql, ConnBDManager.Instance().getConnection()).Tables[0];
		}

		/// <summary>
		/// Stops the SQL Server stand-in and drops the client's connections to it.
		/// </summary>
		public static void Parar()
		{
			ServidorSql.Detener();
			ConnBDManager.Instance().closeConnection();
			SqlConnection.ClearAllPools();
		}

		/// <summary>
		/// Shows Asistente3 with the given path, presses Siguiente and answers OK to the expected
		/// messages.
		/// </summary>
		public static int Importar(string ruta, out List<string> mensajes, int esperados = 0)
		{
			Asistente3 asistente3 = new Asistente3();
			asistente3.ruta = ruta;
			using (Guion guion = new Guion().Pulsar<Asistente3>("siguiente"))
			{
				for (int i = 0; i < esperados; i++)
					guion.Responder("OK");
				asistente3.ShowDialog();
				mensajes = guion.mensajes;
			}
			return asistente3.salida;
		}
	}
}
