// Stand-in for the SQL Server instance LANNOTOR2, which these machines lack.
// It answers the SQL Browser (UDP 127.0.0.1:1434) and speaks TDS 7.4 on loopback to Mono's SqlClient,
// accepting the Windows sign-in (NTLM inside SPNEGO) unchecked. Each database (MASTER, QUIOSCO) is an
// SQLite file in the folder Datos, and the backup that RESTORE reads is an SQLite file too. It does the
// server's own work for what the wizard sends: RESTORE, ALTER DATABASE ... OFFLINE|ONLINE,
// INFORMATION_SCHEMA.COLUMNS, (MAX) after a type and + joining strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Sustitutos
{
	public static class ServidorSql
	{
		public static string Datos = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LANNOTOR2");

		static UdpClient browser;
		static TcpListener escucha;
		static List<TcpClient> clientes = new List<TcpClient>();
		static HashSet<string> fueraDeLinea = new HashSet<string>();

		class ErrorSql : Exception
		{
			public int numero;
			public ErrorSql(int numero, string mensaje) : base(mensaje) { this.numero = numero; }
		}

		/// <summary>
		/// True when something answers for the instance LANNOTOR2 on 127.0.0.1:1434.
		/// </summary>
		public static bool Responde()
		{
			using (UdpClient udp = new UdpClient())
			{
				udp.Client.ReceiveTimeout = 1000;
				try
				{
					byte[] consulta = Encoding.ASCII.GetBytes("\u0004LANNOTOR2\0");
					udp.Send(consulta, consulta.Length, new IPEndPoint(IPAddress.Loopback, 1434));
					IPEndPoint de = null;
					return udp.Receive(ref de)[0] == 5;
				}
				catch (SocketException)
				{
					return false;
				}
			}
		}

		public static void Arrancar()
		{
			Directory.CreateDirectory(Datos);
			Sqlite.Ejecutar(Fichero("MASTER"), "");
			// Every database comes back online when the server starts, whereas SQL Server keeps a
			// database that was set OFFLINE offline across restarts.
			lock (fueraDeLinea)
				fueraDeLinea.Clear();
			escucha = new TcpListener(IPAddress.Loopback, 0);
			escucha.Start();
			browser = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
			Hilo(Browser);
			Hilo(Aceptar);
		}

		/// <summary>
		/// Stops the server and drops its open connections, as a stopped service does.
		/// </summary>
		public static void Detener()
		{
			if (escucha == null)
				return;
			escucha.Stop();
			browser.Close();
			lock (clientes)
			{
				foreach (TcpClient c in clientes)
					c.Close();
				clientes.Clear();
			}
			escucha = null;
		}

		static void Hilo(ThreadStart inicio)
		{
			Thread hilo = new Thread(inicio);
			hilo.IsBackground = true;
			hilo.Start();
		}

		static string Fichero(string bd)
		{
			return Path.Combine(Datos, bd.ToUpperInvariant() + ".db");
		}

		/// <summary>
		/// Answers every datagram with the same reply, whatever request type or instance it names;
		/// the SQL Browser gives no answer for an instance it does not host.
		/// </summary>
		static void Browser()
		{
			UdpClient udp = browser;
			string puerto = ((IPEndPoint)escucha.LocalEndpoint).Port.ToString();
			byte[] texto = Encoding.ASCII.GetBytes("ServerName;" + Dns.GetHostName() + ";InstanceName;LANNOTOR2;IsClustered;No;Version;15.0.2000.5;tcp;" + puerto + ";;");
			MemoryStream respuesta = new MemoryStream();
			Escribir(respuesta, (byte)5, (short)texto.Length);
			respuesta.Write(texto, 0, texto.Length);
			try
			{
				while (true)
				{
					IPEndPoint de = null;
					udp.Receive(ref de);
					udp.Send(respuesta.ToArray(), (int)respuesta.Length, de);
				}
			}
			catch (Exception)
			{
			}
		}

		static void Aceptar()
		{
			TcpListener l = escucha;
			try
			{
				while (true)
				{
					TcpClient c = l.AcceptTcpClient();
					lock (clientes)
						clientes.Add(c);
					Hilo(delegate { Atender(c); });
				}
			}
			catch (Exception)
			{
			}
		}

		static void Atender(TcpClient c)
		{
			string bd = "MASTER";
			try
			{
				NetworkStream red = c.GetStream();
				while (true)
				{
					int tipo;
					byte[] datos = Leer(red, out tipo);
					if (tipo == 0x12)
						Enviar(red, new byte[] { 0, 0, 0x15, 0, 6, 1, 0, 0x1b, 0, 1, 2, 0, 0x1c, 0, 1, 4, 0, 0x1d, 0, 1, 0xff, 0x0f, 0, 7, 0xd0, 0, 0, 2, 0, 0 });
					else if (tipo == 0x10)
					{
						int cuantos = BitConverter.ToUInt16(datos, 70);
						if (cuantos > 0)
							bd = Encoding.Unicode.GetString(datos, BitConverter.ToUInt16(datos, 68), cuantos * 2);
						if (BitConverter.ToUInt16(datos, 80) > 0)
							Enviar(red, Reto());
						else
							Enviar(red, RespuestaLogin(bd));
					}
					else if (tipo == 0x11)
						Enviar(red, RespuestaLogin(bd));
					else if (tipo == 0x01)
						Enviar(red, Lote(bd, Encoding.Unicode.GetString(datos, BitConverter.ToInt32(datos, 0), datos.Length - BitConverter.ToInt32(datos, 0))));
					else if (tipo == 0x06)
						Enviar(red, Done(0x0020, 0));
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				lock (clientes)
					clientes.Remove(c);
				c.Close();
			}
		}

		/// <summary>
		/// Reads a whole message, which may span several packets; the last one has status 0x01.
		/// </summary>
		static byte[] Leer(Stream red, out int tipo)
		{
			MemoryStream mensaje = new MemoryStream();
			byte[] cabecera = new byte[8];
			do
			{
				LeerTodo(red, cabecera);
				byte[] datos = new byte[(cabecera[2] << 8 | cabecera[3]) - 8];
				LeerTodo(red, datos);
				mensaje.Write(datos, 0, datos.Length);
			}
			while ((cabecera[1] & 1) == 0);
			tipo = cabecera[0];
			return mensaje.ToArray();
		}

		static void LeerTodo(Stream red, byte[] destino)
		{
			for (int leidos = 0, n; leidos < destino.Length; leidos += n)
				if ((n = red.Read(destino, leidos, destino.Length - leidos)) == 0)
					throw new EndOfStreamException();
		}

		static void Enviar(Stream red, byte[] datos)
		{
			int paquete = 0;
			for (int desde = 0; desde < datos.Length || desde == 0; desde += 4088)
			{
				int n = Math.Min(4088, datos.Length - desde);
				bool ultimo = desde + n >= datos.Length;
				// A packet is never longer than 4096 bytes with its header and always carries
				// session id 0, whatever packet size the login asked for; SQL Server uses the
				// negotiated size and the real session id.
				byte[] cabecera = { 4, (byte)(ultimo ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)++paquete, 0 };
				red.Write(cabecera, 0, 8);
				red.Write(datos, desde, n);
				if (ultimo)
					break;
			}
		}

		static byte[] Der(int etiqueta, params byte[][] partes)
		{
			MemoryStream contenido = new MemoryStream();
			foreach (byte[] p in partes)
				contenido.Write(p, 0, p.Length);
			int n = (int)contenido.Length;
			MemoryStream der = new MemoryStream();
			der.WriteByte((byte)etiqueta);
			if (n > 255)
				der.Write(new byte[] { 0x82, (byte)(n >> 8), (byte)n }, 0, 3);
			else if (n > 127)
				der.Write(new byte[] { 0x81, (byte)n }, 0, 2);
			else
				der.WriteByte((byte)n);
			contenido.WriteTo(der);
			return der.ToArray();
		}

		/// <summary>
		/// The NTLM CHALLENGE inside an SPNEGO answer, as an SSPI token.
		/// </summary>
		static byte[] Reto()
		{
			byte[] nombre = Encoding.Unicode.GetBytes("WORKGROUP");
			MemoryStream info = new MemoryStream();
			// Target info: the domain name (2), then the computer name (1).
			for (short id = 2; id >= 1; id--)
			{
				byte[] valor = Encoding.Unicode.GetBytes(id == 2 ? "WORKGROUP" : "LANNOTOR2");
				Escribir(info, id, (short)valor.Length);
				info.Write(valor, 0, valor.Length);
			}
			info.Write(new byte[4], 0, 4);
			byte[] reto = new byte[8];
			new Random().NextBytes(reto);
			MemoryStream ntlm = new MemoryStream();
			ntlm.Write(Encoding.ASCII.GetBytes("NTLMSSP\0"), 0, 8);
			Escribir(ntlm, 2, (short)nombre.Length, (short)nombre.Length, 56, unchecked((int)0xE2898235));
			ntlm.Write(reto, 0, 8);
			Escribir(ntlm, 0L, (short)info.Length, (short)info.Length, 56 + nombre.Length);
			ntlm.Write(new byte[] { 6, 1, 0, 0, 0, 0, 0, 0x0f }, 0, 8);
			ntlm.Write(nombre, 0, nombre.Length);
			info.WriteTo(ntlm);
			byte[] spnego = Der(0xa1, Der(0x30,
				Der(0xa0, Der(0x0a, new byte[] { 1 })),
				Der(0xa1, Der(0x06, new byte[] { 0x2b, 6, 1, 4, 1, 0x82, 0x37, 2, 2, 0x0a })),
				Der(0xa2, Der(0x04, ntlm.ToArray()))));
			MemoryStream token = new MemoryStream();
			token.WriteByte(0xED);
			Escribir(token, (short)spnego.Length);
			token.Write(spnego, 0, spnego.Length);
			return token.ToArray();
		}

		/// <summary>
		/// Writes each value little-endian, in the size of its type.
		/// </summary>
		static void Escribir(Stream s, params object[] valores)
		{
			foreach (object v in valores)
			{
				byte[] b = v is short ? BitConverter.GetBytes((short)v) : v is int ? BitConverter.GetBytes((int)v) : v is long ? BitConverter.GetBytes((long)v) : v is double ? BitConverter.GetBytes((double)v) : new byte[] { (byte)v };
				s.Write(b, 0, b.Length);
			}
		}

		static void Texto(Stream s, string texto, bool largo)
		{
			if (largo)
				Escribir(s, (short)texto.Length);
			else
				Escribir(s, (byte)texto.Length);
			byte[] b = Encoding.Unicode.GetBytes(texto);
			s.Write(b, 0, b.Length);
		}

		static byte[] Done(int estado, long filas)
		{
			MemoryStream s = new MemoryStream();
			Escribir(s, (byte)0xFD, (short)estado, (short)0, filas);
			return s.ToArray();
		}

		static byte[] Error(ErrorSql error)
		{
			MemoryStream cuerpo = new MemoryStream();
			Escribir(cuerpo, error.numero, (byte)1, (byte)16);
			Texto(cuerpo, error.Message, true);
			Texto(cuerpo, "LANNOTOR2", false);
			Texto(cuerpo, "", false);
			Escribir(cuerpo, 1);
			MemoryStream s = new MemoryStream();
			Escribir(s, (byte)0xAA, (short)cuerpo.Length);
			cuerpo.WriteTo(s);
			byte[] done = Done(0x0002, 0);
			s.Write(done, 0, done.Length);
			return s.ToArray();
		}

		static bool Disponible(string bd)
		{
			lock (fueraDeLinea)
				return File.Exists(Fichero(bd)) && !fueraDeLinea.Contains(bd.ToUpperInvariant());
		}

		static byte[] RespuestaLogin(string bd)
		{
			if (!Disponible(bd))
				return Error(new ErrorSql(4060, "Cannot open database \"" + bd + "\" requested by the login. The login failed."));
			MemoryStream cambio = new MemoryStream();
			Escribir(cambio, (byte)1);
			Texto(cambio, bd, false);
			// The login answer carries only this database change, with its old value fixed as
			// master; SQL Server also sends packet size, collation and language changes.
			Texto(cambio, "master", false);
			MemoryStream ack = new MemoryStream();
			Escribir(ack, (byte)1, (byte)0x74, (byte)0, (byte)0, (byte)4);
			Texto(ack, "Microsoft SQL Server", false);
			Escribir(ack, (byte)15, (byte)0, (byte)7, (byte)0xd0);
			MemoryStream s = new MemoryStream();
			Escribir(s, (byte)0xE3, (short)cambio.Length);
			cambio.WriteTo(s);
			Escribir(s, (byte)0xAD, (short)ack.Length);
			ack.WriteTo(s);
			byte[] done = Done(0, 0);
			s.Write(done, 0, done.Length);
			return s.ToArray();
		}

		/// <summary>
		/// Runs a batch and gives back its tokens: for each statement its rows, if any, and a DONE.
		/// An error in any statement ends the batch with an ERROR.
		/// </summary>
		static byte[] Lote(string bd, string sql)
		{
			MemoryStream s = new MemoryStream();
			try
			{
				List<Resultado> resultados = Servidor(sql);
				if (resultados == null)
				{
					if (!Disponible(bd))
						throw new ErrorSql(942, "Database '" + bd + "' cannot be opened because it is offline.");
					resultados = Sqlite.Ejecutar(Fichero(bd), Traducir(sql));
				}
				for (int i = 0; i < resultados.Count; i++)
				{
					if (resultados[i].columnas.Count > 0)
						Filas(s, resultados[i]);
					byte[] done = Done(0x0010 | (i < resultados.Count - 1 ? 1 : 0), resultados[i].afectadas);
					s.Write(done, 0, done.Length);
				}
				if (resultados.Count == 0)
					return Done(0, 0);
			}
			catch (ErrorSql error)
			{
				// Tokens already built for statements that ran before the failure are dropped and
				// only the ERROR is returned, while SQL Server has already sent those earlier
				// results.
				return Error(error);
			}
			catch (Exception ex)
			{
				// Any other failure, from SQLite or the file system, comes back as number 102 with
				// the exception's text, instead of the number SQL Server gives that error.
				return Error(new ErrorSql(102, ex.Message));
			}
			return s.ToArray();
		}

		/// <summary>
		/// The server's own work: RESTORE and ALTER DATABASE. Returns null for the database's SQL.
		/// </summary>
		static List<Resultado> Servidor(string sql)
		{
			Match m = Regex.Match(sql, @"^\s*RESTORE\s+DATABASE\s+\[?(\w+)\]?\s+FROM\s+DISK\s*=\s*'((?:[^']|'')*)'", RegexOptions.IgnoreCase);
			if (m.Success)
			{
				string copia = m.Groups[2].Value.Replace("''", "'").Replace('\\', '/');
				byte[] cabecera = new byte[16];
				using (FileStream f = File.OpenRead(copia))
					f.Read(cabecera, 0, 16);
				if (Encoding.ASCII.GetString(cabecera) != "SQLite format 3\0")
					throw new ErrorSql(3013, "RESTORE DATABASE is terminating abnormally.");
				// Only the name and path are read, so WITH options such as REPLACE are ignored,
				// and the file is overwritten even while the database is in use, which SQL Server
				// refuses.
				File.Copy(copia, Fichero(m.Groups[1].Value), true);
				return new List<Resultado>();
			}
			m = Regex.Match(sql, @"^\s*ALTER\s+DATABASE\s+\[?(\w+)\]?\s+SET\s+(OFFLINE|ONLINE)", RegexOptions.IgnoreCase);
			if (!m.Success)
				return null;
			string bd = m.Groups[1].Value.ToUpperInvariant();
			if (!File.Exists(Fichero(bd)))
				throw new ErrorSql(5011, "User does not have permission to alter database '" + bd + "', the database does not exist, or the database is not in a state that allows access checks.");
			lock (fueraDeLinea)
			{
				if (m.Groups[2].Value.ToUpperInvariant() == "OFFLINE")
					fueraDeLinea.Add(bd);
				else
					fueraDeLinea.Remove(bd);
			}
			return new List<Resultado>();
		}

		/// <summary>
		/// What SQLite does not take of the T-SQL that the wizard writes, and char without a length,
		/// which SQL Server pads with spaces to 30 characters.
		/// </summary>
		static string Traducir(string sql)
		{
			sql = Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"cast\((\w+) as char\)", "printf('%-30s', $1)", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\s*\+\s*(?=')|(?<=')\s*\+\s*", " || ");
			return Regex.Replace(sql, @"INFORMATION_SCHEMA\.COLUMNS", "(select t.name TABLE_NAME, c.name COLUMN_NAME, c.type DATA_TYPE from sqlite_master t, pragma_table_info(t.name) c where t.type = 'table')", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// COLMETADATA and the rows. Each column takes the type of its values: bigint when all are
		/// integers, float when they are numbers, nvarchar(max) when any is text or none has a value.
		/// </summary>
		static void Filas(Stream s, Resultado r)
		{
			int n = r.columnas.Count;
			char[] tipos = new char[n];
			for (int i = 0; i < n; i++)
			{
				tipos[i] = 'l';
				bool alguno = false;
				foreach (object[] fila in r.filas)
				{
					if (fila[i] is string)
						tipos[i] = 's';
					else if (fila[i] is double && tipos[i] == 'l')
						tipos[i] = 'd';
					alguno |= fila[i] != null;
				}
				if (!alguno)
					tipos[i] = 's';
			}
			Escribir(s, (byte)0x81, (short)n);
			for (int i = 0; i < n; i++)
			{
				// Every column is sent as nullable with user type 0, whatever the SQLite column
				// declares.
				Escribir(s, 0, (short)1);
				if (tipos[i] == 'l')
					Escribir(s, (byte)0x26, (byte)8);
				else if (tipos[i] == 'd')
					Escribir(s, (byte)0x6D, (byte)8);
				else
					Escribir(s, (byte)0xE7, (short)-1, (byte)9, (byte)4, (byte)0xd0, (byte)0, (byte)0x34);
				Texto(s, r.columnas[i], false);
			}
			foreach (object[] fila in r.filas)
			{
				Escribir(s, (byte)0xD1);
				for (int i = 0; i < n; i++)
				{
					object v = fila[i];
					if (tipos[i] == 's')
					{
						if (v == null)
						{
							Escribir(s, -1L);
							continue;
						}
						byte[] b = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
						Escribir(s, (long)b.Length);
						if (b.Length > 0)
							Escribir(s, b.Length);
						s.Write(b, 0, b.Length);
						Escribir(s, 0);
					}
					else if (v == null)
						Escribir(s, (byte)0);
					else if (tipos[i] == 'l')
						Escribir(s, (byte)8, (long)v);
					else
						Escribir(s, (byte)8, Convert.ToDouble(v));
				}
			}
		}
	}
}
