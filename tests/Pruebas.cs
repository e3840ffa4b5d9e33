using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using Asistente_importacion_lannotor2;
using Sustitutos;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pruebas
{
	public class PruebasAsistente
	{
		[Fact]
		public void RutinaAvanzaRetrocedeYCancelaConservandoLaRuta()
		{
			// The empty temp file only has to exist for Asistente2 to move on; the script cancels
			// before anything opens it as a zip.
			string zip = Path.GetTempFileName();
			using (Guion guion = new Guion()
				.Pulsar<Asistente1>("siguiente")
				.Ruta(zip, "siguiente")
				.Pulsar<Asistente3>("atras")
				.Ruta(null, "atras")
				.Pulsar<Asistente1>("siguiente")
				.Ruta(null, "siguiente")
				.Pulsar<Asistente3>("cancelar")
				.Responder("Yes"))
			{
				guion.Programa();
				Assert.True(guion.Terminado);
				// The first visit shows an empty box. The next two show the path typed on the
				// first visit, so the path survives going back from Asistente3 and forward again
				// from Asistente1.
				Assert.Equal(new[] { "", zip, zip }, guion.rutas);
				Assert.Equal(new[] { "Esta seguro que quiere cancelar la importación" }, guion.mensajes);
			}
		}

		[Fact]
		public void Asistente2RechazaUnaRutaVaciaOInexistente()
		{
			Asistente2 asistente2 = new Asistente2();
			// Each rejected path is followed by a Responder for its message box; Ruta(null,
			// "atras") then leaves without typing anything.
			using (Guion guion = new Guion()
				.Ruta("", "siguiente").Responder("OK")
				.Ruta("/no/existe.zip", "siguiente").Responder("OK")
				.Ruta(null, "atras"))
			{
				asistente2.ShowDialog();
				Assert.Equal(2, guion.mensajes.Count);
				Assert.Equal(2, asistente2.salida);
			}
		}
	}

	public class PruebasImportacion
	{
		static string Quiosco
		{
			// Tests delete this file or copy a backup over it to set up their case, then check
			// what an import left there.
			get { return Path.Combine(ServidorSql.Datos, "QUIOSCO.db"); }
		}

		[Fact]
		public void ImportaYActualizaArrancandoElServicioParado()
		{
			// Stopping the server first means the wizard run must bring it back before the reads
			// through Datos.Leer below can work.
			Datos.Parar();
			string zip = Datos.Zip(true);
			using (Guion guion = new Guion()
				.Pulsar<Asistente1>("siguiente")
				.Ruta(zip, "siguiente")
				.Pulsar<Asistente3>("siguiente")
				.Pulsar<Asistente4>("siguiente"))
			{
				guion.Programa();
				Assert.True(guion.Terminado);
			}

			DataTable series = Datos.Leer("select cosfve, identificacion_serie from [SERIE FACTURACION VENTAS] order by idsfve");
			// Rows are ordered by idsfve; the backup's single series "A" comes back as "A/",
			// followed by four more series.
			Assert.Equal(new[] { "A/", "RE-", "TIK-", "RTIK-", "CA-" }, Array.ConvertAll(series.Select(), r => (string)r[1]));
			DataTable facturas = Datos.Leer("select * from [CABECERA FACTURA CLIENTE] order by idcfc");
			// Invoice 1 has series 1 and number 125, so it gets "A/125"; invoice 2 has a null
			// series and gets just "126".
			Assert.Equal("A/125", facturas.Rows[0]["numero_factura_literal"]);
			Assert.Equal("126", facturas.Rows[1]["numero_factura_literal"]);
			DataRow factura = facturas.Rows[0];
			Assert.Equal("Ana O'Brien", factura["nombre_cliente"]);
			Assert.Equal("12345678Z", factura["nif_cliente"]);
			// Of the client's two addresses, the one with 1 in its third column in Datos.Zip
			// (Calle Mayor) is used, with its extra parts labelled.
			Assert.Equal("Calle Mayor 5 Esc.: B Piso: 2 Puerta: A", factura["direccion_cliente"]);
			Assert.Equal("28001", factura["codigo_postal_cliente"]);
			Assert.Equal("Madrid", factura["poblacion_cliente"]);
			Assert.Equal("Madrid", factura["provincia_cliente"]);
			Assert.Equal("30 días", factura["condpago"]);
			Assert.Equal("False", factura["verifactu"]);
			AssertTicketsYParametros();

			List<string> mensajes;
			// A second import of the same zip, over the already updated database, still returns 1
			// and shows no message.
			Assert.Equal(1, Datos.Importar(zip, out mensajes));
			Assert.Empty(mensajes);
		}

		/// <summary>
		/// Checks shared by both successful imports: ticket 7's literal, its verifactu flag, and
		/// the three https URLs in the parameters row.
		/// </summary>
		static void AssertTicketsYParametros()
		{
			DataRow ticket = Datos.Leer("select * from CABECERA_TICKET_TPV").Rows[0];
			Assert.Equal("7", ticket["numero_tiket_literal"]);
			Assert.Equal("False", ticket["verifactu"]);
			DataRow parametros = Datos.Leer("select * from [PARAMETROS GENERALES QUIOSCO]").Rows[0];
			Assert.StartsWith("https://", (string)parametros["url_qr_verifactu"]);
			Assert.StartsWith("https://", (string)parametros["url_verificar_dni"]);
			Assert.StartsWith("https://", (string)parametros["url_envio_registros"]);
		}

		[Fact]
		public void SinFacturasTambienActualizaTicketsYParametros()
		{
			List<string> mensajes;
			// Even with no invoices to convert, the import still updates tickets and parameters.
			Assert.Equal(1, Datos.Importar(Datos.Zip(false), out mensajes));
			Assert.Empty(Datos.Leer("select * from [CABECERA FACTURA CLIENTE]").Rows);
			AssertTicketsYParametros();
		}

		[Fact]
		public void ConElProgramaAbiertoOSinServicioNoImporta()
		{
			Datos.Parar();
			// With the file gone, the check at the end proves that neither refused import created
			// it.
			File.Delete(Quiosco);
			string programa = Path.Combine(ServidorSql.Datos, "Lannotor");
			// A copy of sleep named Lannotor runs for 60 seconds, so the import sees the program
			// as open.
			File.Copy("/bin/sleep", programa, true);
			using (Process lannotor = Process.Start(programa, "60"))
			{
				List<string> mensajes = null;
				try
				{
					Assert.Equal(0, Datos.Importar(Datos.Zip(true), out mensajes, 1));
				}
				finally
				{
					// The process is killed in finally so that a failed assertion does not leave
					// it running into later tests.
					lannotor.Kill();
				}
				Assert.Equal(new[] { "Debe cerrar el programa Lannotor" }, mensajes);
			}
			// The flag is static, so it is restored in finally before any later test runs.
			ServiceController.Instalado = false;
			try
			{
				List<string> mensajes;
				Assert.Equal(0, Datos.Importar(Datos.Zip(true), out mensajes, 1));
				Assert.Equal(new[] { "El servicio Sql server del Lannotor no está instalado" }, mensajes);
			}
			finally
			{
				ServiceController.Instalado = true;
			}
			Assert.False(File.Exists(Quiosco));
		}

		[Fact]
		public void UnaRestauracionFallidaNoSeDaPorImportada()
		{
			string zip = Datos.Zip(false);
			// A valid, not yet updated database is placed first, so the check at the end can show
			// that failed imports never reach the update step.
			File.Copy(Path.Combine(Path.ChangeExtension(zip, null), "BACKUP"), Quiosco, true);
			// The one entry is named OTRO instead of BACKUP.
			string sinBackup = Datos.Zip(true, "OTRO");
			string noEsCopia = Path.Combine(ServidorSql.Datos, "no_es_copia");
			Directory.CreateDirectory(noEsCopia);
			File.WriteAllText(Path.Combine(noEsCopia, "BACKUP"), "texto");
			// A BACKUP entry holding plain text unzips fine but makes the restore itself fail with
			// the server's message.
			new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(noEsCopia + ".zip", noEsCopia, false, null);

			List<string> mensajes;
			Assert.Equal(0, Datos.Importar(sinBackup, out mensajes, 1));
			Assert.Equal(new[] { "Error al cargar el fichero de base de datos" }, mensajes);
			Assert.Equal(0, Datos.Importar(noEsCopia + ".zip", out mensajes, 1));
			Assert.Contains("RESTORE DATABASE is terminating abnormally.", mensajes[0]);
			// Overwriting the zip itself with text makes unzipping fail.
			File.WriteAllText(noEsCopia + ".zip", "texto");
			Assert.Equal(0, Datos.Importar(noEsCopia + ".zip", out mensajes, 1));
			Assert.Equal(new[] { "Error al cargar el fichero de base de datos" }, mensajes);
			// serie_cada_ano is still missing, so none of the three failed imports altered the
			// database.
			Assert.Empty(Datos.Leer(" Select   * From INFORMATION_SCHEMA.COLUMNS where TABLE_NAME='SERIE FACTURACION VENTAS' and column_name='serie_cada_ano'").Rows);
		}
	}

	public class PruebasBd
	{
		[Fact]
		public void BdDriverYConnBDManagerSobreLaInstancia()
		{
			List<string> mensajes;
			// The import loads the CLIENTE table with one client for the queries below.
			Datos.Importar(Datos.Zip(true), out mensajes);
			BdDriver bd = new BdDriver();
			ConnBDManager gestor = ConnBDManager.Instance();
			SqlConnection conexion = gestor.getConnection();

			// NADA is a table that does not exist. The same failing statement shows how each
			// BdDriver method reports errors: one throws, one returns an empty DataSet, one shows
			// a message box.
			string sql = "update NADA set x = 1";
			Assert.Throws<SqlException>(() => bd.queryDatabase(ref sql, ref conexion));
			Assert.Empty(bd.getDataSetQuery(ref sql, conexion).Tables);
			using (Guion guion = new Guion().Responder("OK"))
			{
				bd.InsertDataBase(ref sql, ref conexion);
				Assert.Single(guion.mensajes);
			}
			sql = "select * from CLIENTE where idclie = 1";
			Assert.True(bd.exist(ref sql, conexion));
			sql = "select * from CLIENTE where idclie = 2";
			Assert.False(bd.exist(ref sql, conexion));
			DataSet ds = new DataSet();
			bd.fillTypedDataSet("select * from CLIENTE", ref ds, "Clientes", ref conexion);
			// Filling the same table twice appends rows, so the one client appears twice.
			bd.fillTypedDataSet("select * from CLIENTE", ref ds, "Clientes", ref conexion);
			Assert.Equal(2, ds.Tables["Clientes"].Rows.Count);

			Assert.True(gestor.testConnection());
			Datos.Parar();
			Assert.False(gestor.testConnection());
			// Pools are cleared before Arrancar, as Datos.Parar does, so testConnection is not
			// handed a connection pooled before the stop.
			SqlConnection.ClearAllPools();
			ServidorSql.Arrancar();
			Assert.True(gestor.testConnection());
			// setOffLine makes testConnection fail even while the server runs; setOnline restores
			// it.
			gestor.setOffLine();
			Assert.False(gestor.testConnection());
			gestor.setOnline();
			Assert.True(gestor.testConnection());
		}
	}
}
