/*
 * Final page of an import wizard. On Next it checks that no blocking program process is running
 * and that the SQL Server instance service is up, starting it if needed. It then unzips the chosen
 * archive into a TEMP folder beside the executable, restores the QUIOSCO database from the
 * extracted BACKUP file, deletes the temporary files and upgrades the restored schema. The caller
 * sets ruta before Next and reads salida after the form closes. The get* helpers turn DBNull into
 * fixed defaults so row values can be used directly in SQL text.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Data;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Reflection;

namespace Asistente_importacion_lannotor2
{
	public class Asistente3 : Form
	{
		/// <summary>
		/// Progress window shown while the import runs; a new one is created on each Next click and
		/// closed on both outcomes.
		/// </summary>
		private Mensaje venmensaje;

		/// <summary>
		/// Outcome read by whoever shows this form: 0 for cancel or failure, 1 for a finished
		/// import, 2 for Back. It stays at the int default 0 until a handler sets it.
		/// </summary>
		public int salida;

		/// <summary>
		/// Path of the zip archive to import, passed unchanged to ExtractZip. An empty or wrong
		/// path makes extraction throw, and importar swallows that exception.
		/// </summary>
		public string ruta = "";

		private IContainer components = null;

		private Label label3;

		private Label label2;

		private Button atras;

		private Button cancelar;

		private Button siguiente;

		private Panel panel1;

		private Label label1;

		private PictureBox pictureBox1;

		/// <summary>
		/// Seconds comprobar_servicio_base_datos keeps polling after asking the service to start.
		/// </summary>
		public int espera_arranque_servicio
		{
			get
			{
				return 60;
			}
		}

		/// <summary>
		/// The Windows service looked up is "MSSQL$" followed by this value, which is how SQL
		/// Server names services for named instances.
		/// </summary>
		public string InstanceName
		{
			get
			{
				return "LANNOTOR2";
			}
		}

		public Asistente3()
		{
			InitializeComponent();
		}
		
		private void Asistente3_Load(object sender, EventArgs e)
		{
		
		}

		/// <summary>
		/// No is the default button, so pressing Enter keeps the wizard open. Only Yes closes it
		/// with salida 0.
		/// </summary>
		private void cancelar_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show("Esta seguro que quiere cancelar la importación", "Atención", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				return;
			}
			salida = 0;
			Close();
		}

		/// <summary>
		/// DoEvents lets the progress window and the hidden form repaint before importar blocks the
		/// UI thread for the whole extract, restore and upgrade. importar may already have called
		/// Close on failure. Both branches still close the progress window and this form.
		/// </summary>
		private void siguiente_Click(object sender, EventArgs e)
		{
			venmensaje = new Mensaje();
			venmensaje.Show();
			this.Hide();
			Application.DoEvents();
			if (!importar())
			{
				venmensaje.Close();
				Close();
				salida = 0;
			}
			else
			{
				salida = 1;
				venmensaje.Close();
				Close();
			}
		}

		/// <summary>
		/// salida 2 tells the caller to show the previous wizard page.
		/// </summary>
		private void atras_Click(object sender, EventArgs e)
		{
			salida = 2;
			Close();
		}

		private bool comprobar_que_corre_el_programa()
		{
			// This matches the process name without the extension and without regard to session. A
			// Lannotor instance running under any user blocks the import.
			return Process.GetProcessesByName("Lannotor").Length != 0;
		}

		/// <summary>
		/// Runs the steps in a fixed order: program check, service check, extract, restore,
		/// cleanup, schema upgrade. The checks come first so nothing is unpacked while the database
		/// is in use or unreachable. Returns true only when restaurar succeeded and transformar
		/// returned. An exception from transformar is not caught here and reaches siguiente_Click.
		/// </summary>
		private bool importar()
		{
			if (comprobar_que_corre_el_programa())
			{
				MessageBox.Show("Debe cerrar el programa Lannotor", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				salida = 0;
				Close();
				return false;
			}
			// Called with sin_mensajes left at false, so the service check shows its own error
			// messages.
			if (!comprobar_servicio_base_datos())
			{
				salida = 0;
				Close();
				return false;
			}
			// The archive must hold an entry named BACKUP at its root, because that is the only
			// path restaurar is given.
			string tempPath = System.Windows.Forms.Application.StartupPath + "\\TEMP";
			if (!Directory.Exists(tempPath))
			{
				Directory.CreateDirectory(tempPath);
			}
			string fullpath = tempPath + "\\BACKUP";
			ICSharpCode.SharpZipLib.Zip.FastZip miZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
			try
			{
				miZip.ExtractZip(ruta, tempPath, null);
			}
			catch (Exception)
			{
				// A file that is not a zip, or a damaged one, leaves BACKUP missing or incomplete,
				// and restaurar reports it.
			}
			// restaurar reports its own failures and closes the form. importar still cleans up,
			// and then returns false without running transformar.
			bool restaurado = restaurar(fullpath);
			// Cleanup runs whether or not the restore worked. Directory.Delete is not recursive,
			// so it throws if the archive held anything besides BACKUP. That exception is
			// swallowed and the folder stays for the next run's Exists check.
			try
			{
				File.Delete(fullpath);
				Directory.Delete(tempPath);
			}
			catch (Exception)
			{
			}
			if (!restaurado)
			{
				return false;
			}
			// The schema upgrade only runs against a database that restored successfully.
			transformar();
			return true;
		}

		/// <summary>
		/// Upgrades the restored database over the shared connection from ConnBDManager. It first
		/// runs every statement of the embedded script in order. Then, for each of four tables, it
		/// checks one marker column in INFORMATION_SCHEMA.COLUMNS and runs that table's ALTER group
		/// only when the marker is missing, so an upgraded database keeps its schema. The
		/// while(true) runs one pass: i walks the script, then the remaining steps run and break
		/// ends the loop.
		/// </summary>
		private void transformar()
		{
			BdDriver bd_driver = new BdDriver();
			// The script is split on every semicolon, so it must not hold semicolons inside
			// literals or comments. A trailing semicolon, as in "a;b;", gives ["a","b",""], and
			// the empty last piece is skipped. Pieces holding only whitespace are still sent.
			string[] sentencias = LoadManifestResource("Asistente_importacion_lannotor2.DBUpdate.updSQL.sql").Split(';');
			int ultimo = sentencias.Length - 1;
			SqlConnection connection = ConnBDManager.Instance().getConnection();
            int i = 0;
            while (true)
			{
				if (i <= ultimo)
				{
					string sentencia = sentencias[i];
					if (sentencia != "")
					{
						bd_driver.queryDatabase(ref sentencia, ref connection);
					}
					i++;
					continue;
				}
				string text2 = " Select   * From INFORMATION_SCHEMA.COLUMNS where TABLE_NAME='SERIE FACTURACION VENTAS' and column_name='serie_cada_ano'";
				DataTable dataTable = bd_driver.getDataSetQuery(ref text2, connection).Tables[0];
				// A missing serie_cada_ano adds the new series columns. It then inserts four
				// series (Rec, tik, rec-tik, canje), each setting one of the new flag columns to
				// True.
				if (dataTable.Rows.Count == 0)
				{
					text2 = "alter table [SERIE FACTURACION VENTAS] add [serie_cada_ano] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [SERIE FACTURACION VENTAS] add [identificacion_serie] [nvarchar] (50) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [SERIE FACTURACION VENTAS] add [principal] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [SERIE FACTURACION VENTAS] add [rectificativa] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = " alter table [SERIE FACTURACION VENTAS] add [desde_tpv] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [SERIE FACTURACION VENTAS] add [para_tpv] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [SERIE FACTURACION VENTAS] add [rectificativa_tpv] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					// Runs right after the columns are added, so each existing series gets its
					// descri followed by a slash as identificacion_serie; for example descri 'A'
					// gives 'A/'. The rows inserted next carry their own prefixes.
					text2 = "update  [SERIE FACTURACION VENTAS] set identificacion_serie=descri+'/' ";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "insert into [SERIE FACTURACION VENTAS] (cosfve,descri,serie_cada_ano,identificacion_serie,rectificativa) values ('Rec','Rectificativa','True','RE-','True')";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "insert into [SERIE FACTURACION VENTAS] (cosfve,descri,serie_cada_ano,identificacion_serie,para_tpv) values ('tik','Ticket','True','TIK-','True')";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "insert into [SERIE FACTURACION VENTAS] (cosfve,descri,serie_cada_ano,identificacion_serie,rectificativa_tpv) values ('rec-tik','Rectificativa ticket','True','RTIK-','True')";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "insert into [SERIE FACTURACION VENTAS] (cosfve,descri,serie_cada_ano,identificacion_serie,desde_tpv) values ('canje','Sustitutiva ticket','True','CA-','True')";
					bd_driver.queryDatabase(ref text2, ref connection);
				}
				// Only the QR column is tested. If it is present, every other column of this group
				// is taken to be present too.
				text2 = " Select   * From INFORMATION_SCHEMA.COLUMNS where TABLE_NAME='CABECERA FACTURA CLIENTE' and column_name='QR'";
				dataTable = bd_driver.getDataSetQuery(ref text2, connection).Tables[0];
				// columnas_anadidas is true only when the invoice header columns were added in this run. Only
				// then are verifactu and emitida reset to 'False' for every invoice. On a database
				// already upgraded, just numero_factura_literal is rewritten, so earlier flags
				// stay as they are.
				bool columnas_anadidas = false;
				if (dataTable.Rows.Count == 0)
				{
					columnas_anadidas = true;
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [fecha_operacion] [datetime] NULL ";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [nif_cliente] [nchar] (15) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [nombre_cliente] [nvarchar] (100) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [direccion_cliente] [nvarchar] (100) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [codigo_postal_cliente] [nvarchar] (5) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [poblacion_cliente] [nvarchar] (100) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [provincia_cliente] [nvarchar] (100) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [fecha_cobro] [datetime] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [emitida] [bit] NULL\t";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [numero_factura_literal] [nvarchar] (50) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [anulada] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [QR] [nvarchar] (MAX) NULL\t";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [condpago] [ntext] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [tipo_factura] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [tipo_factura_rectificativa] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [verifactu] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [codigo_factura_a_retificar] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [motivo_anulacion] [nvarchar] (MAX) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [cuota_rectificada] [decimal] (18, 2) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [base_rectificada] [decimal] (18, 2) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [impresa] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [de_tiket] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [codigo_tiket] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [concepto_tiket] [nvarchar] (MAX) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [errores] [bit] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [otros_conceptos_sin_tributar] [nvarchar](25) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [porcentaje_otros_conceptos]  [decimal] (18, 2) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA FACTURA CLIENTE] add [apartada]  [bit]   NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
				}
				// Lists every invoice header with its series prefix. The LEFT OUTER JOIN keeps
				// invoices whose idsfve matches no series; their null identificacion_serie becomes
				// "" through getStr.
				text2 = "SELECT  [CABECERA FACTURA CLIENTE].num_fact,[CABECERA FACTURA CLIENTE].idcfc, [CABECERA FACTURA CLIENTE].idclie, [SERIE FACTURACION VENTAS].identificacion_serie ";
				text2 += " FROM [CABECERA FACTURA CLIENTE] LEFT OUTER JOIN ";
				text2 += " [SERIE FACTURACION VENTAS] ON [CABECERA FACTURA CLIENTE].idsfve = [SERIE FACTURACION VENTAS].idsfve ";
				dataTable = bd_driver.getDataSetQuery(ref text2, connection).Tables[0];
				string condpago = "";
				if (dataTable.Rows.Count > 0)
				{
					ultimo = dataTable.Rows.Count - 1;
					for (i = 0; i <= ultimo; i++)
					{
						DataRow dataRow = dataTable.Rows[i];
						// A null idclie becomes -1, so the client query below filters on
						// idclie=-1.
						int idclie = getInt(dataRow["idclie"]);
						int idcfc = getInt(dataRow["idcfc"]);
						string serie = getStr(dataRow["identificacion_serie"]);
						int num_fact = getInt(dataRow["num_fact"]);
						if (columnas_anadidas)
						{
							text2 = "update [CABECERA FACTURA CLIENTE] set ";
							text2 += "verifactu='False'";
							text2 += ",emitida='False'";
							// The literal number is the prefix followed by the number. Serie 'A/'
							// and num_fact 15 give 'A/15'. A null num_fact becomes -1 and gives
							// 'A/-1'.
							text2 = text2 + ",numero_factura_literal=" + SqlDash(serie + num_fact.ToString());
							text2 = text2 + " where idcfc=" + idcfc.ToString();
						}
						else
						{
							text2 = "update [CABECERA FACTURA CLIENTE] set ";
							text2 = text2 + "numero_factura_literal=" + SqlDash(serie + num_fact.ToString());
							text2 = text2 + " where idcfc=" + idcfc.ToString();
						}
						bd_driver.queryDatabase(ref text2, ref connection);
						text2 = "Select [DIRECCIONES CLIENTE].princi, CLIENTE.nombre, CLIENTE.nif,CLIENTE.condpago, [DIRECCIONES CLIENTE].direcci, [DIRECCIONES CLIENTE].numero, [DIRECCIONES CLIENTE].escale, [CODIGO POSTAL].cocopo, [DIRECCIONES CLIENTE].piso, ";
						text2 += " [DIRECCIONES CLIENTE].puerta, PROVINCIA.descri As provincia, [CODIGO POSTAL].pobl As poblacion ";
						text2 += " FROM [CODIGO POSTAL] INNER JOIN ";
						text2 += " PROVINCIA On [CODIGO POSTAL].idprov = PROVINCIA.idprov RIGHT OUTER JOIN";
						text2 += " [DIRECCIONES CLIENTE] On PROVINCIA.idprov = [DIRECCIONES CLIENTE].idprov And [CODIGO POSTAL].idcopo = [DIRECCIONES CLIENTE].idcopo RIGHT OUTER JOIN";
						text2 += " CLIENTE On [DIRECCIONES CLIENTE].idclie = CLIENTE.idclie LEFT OUTER JOIN";
						text2 += " [TIPO VIA] On [DIRECCIONES CLIENTE].idtivi = [TIPO VIA].idtivi";
						// princi desc puts the principal address first, and only Rows[0] is used.
						// The RIGHT OUTER JOINs still return a client row when the client has no
						// address, so the address parts come back as "" and direccion becomes " ".
						text2 = text2 + " where CLIENTE.idclie=" + idclie.ToString() + " order by princi desc";
						DataTable dataTableCliente = bd_driver.getDataSetQuery(ref text2, connection).Tables[0];
						if (dataTableCliente.Rows.Count > 0)
						{
							DataRow dataRowCliente = dataTableCliente.Rows[0];
							string nif = getStr(dataRowCliente["nif"]);
							string nombre = getStr(dataRowCliente["nombre"]);
							// condpago is declared outside the loop, but it is reassigned before each
							// use. A client with no row never reaches the update that reads it.
							condpago = getStr(dataRowCliente["condpago"]);
							// Street and number are joined by a space, then the non-empty
							// staircase, floor and door parts are appended with labels. For
							// example, direcci 'Mayor', numero '3', piso '2' and puerta 'B' give
							// 'Mayor 3 Piso: 2 Puerta: B'.
							string direccion = getStr(dataRowCliente["direcci"]) + " " + getStr(dataRowCliente["numero"]);
							if (!string.IsNullOrEmpty(getStr(dataRowCliente["escale"])))
							{
								direccion = direccion + " Esc.: " + getStr(dataRowCliente["escale"]);
							}
							if (!string.IsNullOrEmpty(getStr(dataRowCliente["piso"])))
							{
								direccion = direccion + " Piso: " + getStr(dataRowCliente["piso"]);
							}
							if (!string.IsNullOrEmpty(getStr(dataRowCliente["puerta"])))
							{
								direccion = direccion + " Puerta: " + getStr(dataRowCliente["puerta"]);
							}
							string codigo_postal = getStr(dataRowCliente["cocopo"]);
							string poblacion = getStr(dataRowCliente["poblacion"]);
							string provincia = getStr(dataRowCliente["provincia"]);
							// Copies the client's current name, tax id, address and payment terms
							// into the invoice row, so later changes to the client record do not
							// alter these columns.
							text2 = "update [CABECERA FACTURA CLIENTE] set ";
							text2 = text2 + "nif_cliente=" + SqlDash(nif);
							text2 = text2 + ",nombre_cliente=" + SqlDash(nombre);
							text2 = text2 + ",direccion_cliente=" + SqlDash(direccion);
							text2 = text2 + ",codigo_postal_cliente=" + SqlDash(codigo_postal);
							text2 = text2 + ",poblacion_cliente=" + SqlDash(poblacion);
							text2 = text2 + ",provincia_cliente=" + SqlDash(provincia);
							text2 = text2 + ",condpago=" + SqlDash(condpago);
							text2 = text2 + " where idcfc=" + idcfc.ToString();
							bd_driver.queryDatabase(ref text2, ref connection);
						}
					}
				}
				// The ticket table's marker is also QR. The ticket rows are only backfilled in the
				// run that adds these columns.
				text2 = " Select   * From INFORMATION_SCHEMA.COLUMNS where TABLE_NAME='CABECERA_TICKET_TPV' and column_name='QR'";
				dataTable = bd_driver.getDataSetQuery(ref text2, connection).Tables[0];
				if (dataTable.Rows.Count == 0)
				{
					text2 = "alter table [CABECERA_TICKET_TPV] add [idsfve] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA_TICKET_TPV] add [QR] [nvarchar] (MAX) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA_TICKET_TPV] add [numero_tiket_literal] [nvarchar](50) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA_TICKET_TPV] add [verifactu] [bit] NULL ";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA_TICKET_TPV] add [facturado] [bit] NULL ";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA_TICKET_TPV] add [codigo_factura] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA_TICKET_TPV] add [impreso] [bit] NULL ";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA_TICKET_TPV] add [anulado] [bit] NULL ";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [CABECERA_TICKET_TPV] add [errores] [bit] NULL ";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "update [CABECERA_TICKET_TPV] set ";
					text2 += "verifactu='False'";
					// varchar, unlike char, does not pad the ticket number with spaces.
					text2 += ",numero_tiket_literal=cast(ticketnum as varchar)";
					bd_driver.queryDatabase(ref text2, ref connection);
				}
				// modo_facturacion_clientes is added last in this group. The update that follows
				// fills three of the URL columns on every row of the parameters table;
				// url_qr_no_verifactu and url_envio_requerimiento stay null.
				text2 = " Select   * From INFORMATION_SCHEMA.COLUMNS where TABLE_NAME='PARAMETROS GENERALES QUIOSCO' and column_name='modo_facturacion_clientes'";
				dataTable = bd_driver.getDataSetQuery(ref text2, connection).Tables[0];
				if (dataTable.Rows.Count == 0)
				{
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [codigo_serie_facturacion_tpv] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [codigo_serie_facturacion_tpv_recti] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [url_qr_verifactu] [nvarchar] (200) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [url_qr_no_verifactu] [nvarchar](200) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [url_verificar_dni] [nvarchar] (200) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [url_envio_registros] [nvarchar] (200) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [url_envio_requerimiento] [nvarchar](200) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [modo_certificado_digital] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [contrasena_certificado_digital] [nvarchar] (50) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [ruta_certificado_digital] [nvarchar] (MAX) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [numero_serie_certificado_digital] [nvarchar] (50) NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "alter table [PARAMETROS GENERALES QUIOSCO] add [modo_facturacion_clientes] [int] NULL";
					bd_driver.queryDatabase(ref text2, ref connection);
					text2 = "update [PARAMETROS GENERALES QUIOSCO] set ";
					text2 += "url_qr_verifactu='https://www2.agenciatributaria.gob.es/wlpl/TIKE-CONT/ValidarQR'";
					text2 += ",url_verificar_dni='https://www1.agenciatributaria.gob.es/wlpl/BURT-JDIT/ws/VNifV2SOAP'";
					text2 += ",url_envio_registros='https://www1.agenciatributaria.gob.es/wlpl/TIKE-CONT/ws/SistemaFacturacion/VerifactuSOAP'";
					bd_driver.queryDatabase(ref text2, ref connection);
				}
				break;
			}
			
		}

		/// <summary>
		/// Returns true once the instance service is Running. A stopped service is started and
		/// polled every two seconds for up to espera_arranque_servicio seconds. sin_mensajes hides
		/// the messages for a missing service and for a start exception, but the timeout message is
		/// always shown.
		/// </summary>
		public bool comprobar_servicio_base_datos(bool sin_mensajes = false)
		{
			// The service is looked up among the installed ones, so a missing service gives null.
			ServiceController serviceController = Array.Find(ServiceController.GetServices(), s => string.Equals(s.ServiceName, "MSSQL$" + InstanceName, StringComparison.OrdinalIgnoreCase));
			if (serviceController == null)
			{
				if (!sin_mensajes)
				{
					MessageBox.Show("El servicio Sql server del Lannotor no está instalado", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				return false;
			}
			if (serviceController.Status == ServiceControllerStatus.Running)
			{
				return true;
			}
			try
			{
				// Start only sends the request. ServiceController caches Status, so each read
				// below is preceded by Refresh, or the loop would keep seeing the old state.
				serviceController.Start();
				DateTime now = DateTime.Now;
				do
				{
					// Inside the window each pass refreshes, sleeps 2 s and tests, so 60 s gives
					// about 30 polls. Once the window has passed, the while condition ends the
					// loop, and the last Refresh feeds the final check below.
					if (DateTime.Now.Subtract(now).TotalSeconds <= espera_arranque_servicio)
					{
						serviceController.Refresh();
						Thread.Sleep(2000);
						if (serviceController.Status == ServiceControllerStatus.Running)
						{
							return true;
						}
					}
					serviceController.Refresh();
				}
				while (serviceController.Status != ServiceControllerStatus.Running && DateTime.Now.Subtract(now).TotalSeconds <= espera_arranque_servicio);
				if (serviceController.Status == ServiceControllerStatus.Running)
				{
					return true;
				}
				MessageBox.Show("No se ha podido arrancar el servicio Sql server del Lannotor", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			catch (Exception ex)
			{
				if (!sin_mensajes)
				{
					MessageBox.Show("Se ha producidoun error al arrancar el servicio Sql server del Lannotor \\n\\r " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				return false;
			}
		}

		/// <summary>
		/// Restores QUIOSCO from the extracted file through the master connection. setOffLine is
		/// called before the RESTORE and setOnline sits in finally, so the online call is made
		/// after success and after failure alike. A missing file or a RESTORE error shows a
		/// message, sets salida 0 and closes the form.
		/// </summary>
		private bool restaurar(string fullpath)
		{
            if (!File.Exists(fullpath))
            {
				MessageBox.Show("Error al cargar el fichero de base de datos", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				salida = 0;
				Close();
				return false;
            }
            SqlCommand sqlCommand = null;
            SqlConnection masterConnection = null;
            try
			{
                masterConnection = ConnBDManager.Instance().getMasterConnection();
                ConnBDManager.Instance().setOffLine();
                // SqlDash doubles any quote in the path so it stays one string literal. The path
                // is opened by the SQL Server service, so that service must be able to reach the
                // folder beside the executable.
                sqlCommand = new SqlCommand("RESTORE DATABASE [QUIOSCO] FROM DISK = " + SqlDash(fullpath), masterConnection);
                // 0 means no command timeout, so a large restore is not cut off by the 30-second
                // default.
                sqlCommand.CommandTimeout = 0;
                sqlCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
                MessageBox.Show("Error" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				salida = 0;
				Close();
				return false;
			}
			finally
			{
				if (sqlCommand != null)
				{
					sqlCommand.Dispose();
				}
				if (masterConnection != null)
				{
					masterConnection.Dispose();
				}
                ConnBDManager.Instance().setOnline();
			}
			return true;
		}

		/// <summary>
		/// Wraps text as a T-SQL string literal and doubles embedded quotes: O'Brien becomes
		/// 'O''Brien'. A null argument throws, so callers pass getStr results, which are "" for
		/// DBNull.
		/// </summary>
		public string SqlDash(string st)
		{
			return "'" + st.Replace("'", "''") + "'";
		}

		/// <summary>
		/// Reads a whole embedded resource as text from the calling assembly. A wrong name makes
		/// GetManifestResourceStream return null, and the StreamReader constructor then throws.
		/// </summary>
		public string LoadManifestResource(string name)
		{
			StreamReader streamReader = new StreamReader(Assembly.GetCallingAssembly().GetManifestResourceStream(name));
			string result = streamReader.ReadToEnd();
			streamReader.Close();
			return result;
		}

		/// <summary>
		/// Only DBNull counts as invalid. A plain null passes, because IsDBNull is false for null.
		/// </summary>
		public bool isValid(object obj)
		{
			if (Information.IsDBNull(obj))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// True when the column at that index holds a value rather than DBNull.
		/// </summary>
		public bool check(int index, DataRow row)
		{
			return !Information.IsDBNull(row[index]);
		}

		public bool check(object value)
		{
			return !Information.IsDBNull(value);
		}

		/// <summary>
		/// default(DateTime), which getDate returns for DBNull, counts as no date.
		/// </summary>
		public bool isValidDate(DateTime dat)
		{
			return !DateTime.Equals(dat, default(DateTime));
		}

		/// <summary>
		/// Appends an id to SQL text. -1, the value getInt uses for DBNull, is written as null.
		/// </summary>
		public void addSQLId(int id, ref string st)
		{
			if (id == -1)
			{
				st += "null";
				return;
			}
			st += Convert.ToString(id);
		}

		/// <summary>
		/// DBNull gives -1. A plain null passes isValid, and Convert.ToInt32 turns it into 0.
		/// </summary>
		public int getInt(object obj)
		{
			if (isValid(obj))
			{
				return Convert.ToInt32(obj);
			}
			return -1;
		}

		/// <summary>
		/// DBNull gives "", so callers can concatenate or quote the result without a null check.
		/// </summary>
		public string getStr(object obj)
		{
			if (isValid(obj))
			{
				return Convert.ToString(obj);
			}
			return "";
		}

		/// <summary>
		/// DBNull gives 0.0, which cannot be told apart from a stored zero.
		/// </summary>
		public double getDbl(object obj)
		{
			if (isValid(obj))
			{
				return Convert.ToDouble(obj);
			}
			return 0.0;
		}

		/// <summary>
		/// This is a cast, not a conversion: a non-null value that is not a DateTime throws
		/// InvalidCastException.
		/// </summary>
		public DateTime getDate(object obj)
		{
			if (isValid(obj))
			{
				return (DateTime)obj;
			}
			return default(DateTime);
		}

		/// <summary>
		/// DBNull reads as false, the same as a stored false.
		/// </summary>
		public bool getBool(object obj)
		{
			if (isValid(obj))
			{
				return Convert.ToBoolean(obj);
			}
			return false;
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the labels, the header panel with its image and the three buttons wired to the
		/// click handlers. ControlBox is false, so the title bar has no close button and the
		/// buttons are the normal way out.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Asistente3));
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.atras = new System.Windows.Forms.Button();
			this.cancelar = new System.Windows.Forms.Button();
			this.siguiente = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(37, 163);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(329, 17);
			this.label3.TabIndex = 23;
			this.label3.Text = "Haga clic en \"Siguiente\" para iniciar la importación.";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(37, 130);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(321, 17);
			this.label2.TabIndex = 22;
			this.label2.Text = "El asistente esta listo para realizar la importación.";
			// 
			// atras
			// 
			this.atras.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.atras.Location = new System.Drawing.Point(139, 234);
			this.atras.Name = "atras";
			this.atras.Size = new System.Drawing.Size(110, 24);
			this.atras.TabIndex = 21;
			this.atras.Text = "< Atras";
			this.atras.UseVisualStyleBackColor = true;
			this.atras.Click += new System.EventHandler(this.atras_Click);
			// 
			// cancelar
			// 
			this.cancelar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cancelar.Location = new System.Drawing.Point(413, 234);
			this.cancelar.Name = "cancelar";
			this.cancelar.Size = new System.Drawing.Size(79, 24);
			this.cancelar.TabIndex = 20;
			this.cancelar.Text = "Cancelar";
			this.cancelar.UseVisualStyleBackColor = true;
			this.cancelar.Click += new System.EventHandler(this.cancelar_Click);
			// 
			// siguiente
			// 
			this.siguiente.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.siguiente.Location = new System.Drawing.Point(270, 234);
			this.siguiente.Name = "siguiente";
			this.siguiente.Size = new System.Drawing.Size(110, 24);
			this.siguiente.TabIndex = 19;
			this.siguiente.Text = "Siguiente >";
			this.siguiente.UseVisualStyleBackColor = true;
			this.siguiente.Click += new System.EventHandler(this.siguiente_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Location = new System.Drawing.Point(22, 21);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(479, 68);
			this.panel1.TabIndex = 18;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(15, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(204, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "Confirmar la importación";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(414, 10);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(43, 41);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// Asistente3
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(519, 289);
			this.ControlBox = false;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.atras);
			this.Controls.Add(this.cancelar);
			this.Controls.Add(this.siguiente);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Asistente3";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "LANNOTOR";
			this.Load += new System.EventHandler(this.Asistente3_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
