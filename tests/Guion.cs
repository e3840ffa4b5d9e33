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
	/// Hace de usuario: un temporizador busca la pantalla abierta del tipo que espera el siguiente
	/// paso y actúa sobre ella. Anota el texto de cada MessageBox que contesta.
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
						// El paso corre fuera del tic, para que un diálogo que abra siga recibiendo tics.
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
		/// Anota la ruta que muestra Asistente2, escribe otra y pulsa el botón.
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
	/// Copias de seguridad de prueba y lo que las pruebas leen de QUIOSCO.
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
		/// Un zip cuya única entrada es una base SQLite con las tablas de quiosco.sql. Con
		/// facturas, lleva dos (una con serie y otra sin ella) de un cliente con dos direcciones.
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
		/// Para el sustituto de SQL Server y olvida las conexiones que tenía el cliente.
		/// </summary>
		public static void Parar()
		{
			ServidorSql.Detener();
			ConnBDManager.Instance().closeConnection();
			SqlConnection.ClearAllPools();
		}

		/// <summary>
		/// Muestra Asistente3 con la ruta dada, pulsa Siguiente y contesta con Aceptar los
		/// mensajes que se esperan.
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
