// Stand-in part: calls into Debian's libsqlite3, where the SQL Server stand-in keeps each database.
// Only what ServidorSql needs: open a file and run a batch, giving back each statement's rows.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sustitutos
{
	public class Resultado
	{
		public List<string> columnas = new List<string>();
		public List<object[]> filas = new List<object[]>();
		public long afectadas;
	}

	public static class Sqlite
	{
		const string lib = "libsqlite3.so.0";
		[DllImport(lib)] static extern int sqlite3_open16([MarshalAs(UnmanagedType.LPWStr)] string fichero, out IntPtr bd);
		[DllImport(lib)] static extern int sqlite3_close(IntPtr bd);
		[DllImport(lib)] static extern int sqlite3_prepare16_v2(IntPtr bd, IntPtr sql, int bytes, out IntPtr sentencia, out IntPtr resto);
		[DllImport(lib)] static extern int sqlite3_step(IntPtr sentencia);
		[DllImport(lib)] static extern int sqlite3_finalize(IntPtr sentencia);
		[DllImport(lib)] static extern int sqlite3_column_count(IntPtr sentencia);
		[DllImport(lib)] static extern IntPtr sqlite3_column_name16(IntPtr sentencia, int i);
		/// <summary>
		/// This stub never checks the result of sqlite3_open16, unlike a driver that fails on an
		/// unopenable file.
		/// </summary>
		[DllImport(lib)] static extern int sqlite3_column_type(IntPtr sentencia, int i);
		[DllImport(lib)] static extern long sqlite3_column_int64(IntPtr sentencia, int i);
		[DllImport(lib)] static extern double sqlite3_column_double(IntPtr sentencia, int i);
		[DllImport(lib)] static extern IntPtr sqlite3_column_text16(IntPtr sentencia, int i);
		[DllImport(lib)] static extern int sqlite3_column_bytes16(IntPtr sentencia, int i);
		[DllImport(lib)] static extern IntPtr sqlite3_errmsg16(IntPtr bd);
		[DllImport(lib)] static extern int sqlite3_total_changes(IntPtr bd);

		const int SQLITE_ROW = 100, SQLITE_DONE = 101;

		/// <summary>
		/// Runs each statement of the batch on the file. Values come back as long, double, string
		/// or null, as SQLite stores each one. An error throws with SQLite's message.
		/// </summary>
		public static List<Resultado> Ejecutar(string fichero, string lote)
		{
			List<Resultado> resultados = new List<Resultado>();
			IntPtr bd;
			sqlite3_open16(fichero, out bd);
			IntPtr texto = Marshal.StringToHGlobalUni(lote);
			try
			{
				IntPtr resto = texto;
				while (Marshal.ReadInt16(resto) != 0)
				{
					IntPtr sentencia;
					if (sqlite3_prepare16_v2(bd, resto, -1, out sentencia, out resto) != 0)
						throw new Exception(Marshal.PtrToStringUni(sqlite3_errmsg16(bd)));
					// SQLite gives no statement for trailing whitespace or comments, so the loop
					// just moves on to the rest.
					if (sentencia == IntPtr.Zero)
						continue;
					try
					{
						resultados.Add(Pasos(bd, sentencia));
					}
					finally
					{
						sqlite3_finalize(sentencia);
					}
				}
			}
			finally
			{
				Marshal.FreeHGlobal(texto);
				sqlite3_close(bd);
			}
			return resultados;
		}

		static Resultado Pasos(IntPtr bd, IntPtr sentencia)
		{
			Resultado r = new Resultado();
			int n = sqlite3_column_count(sentencia);
			for (int i = 0; i < n; i++)
				r.columnas.Add(Marshal.PtrToStringUni(sqlite3_column_name16(sentencia, i)));
			int antes = sqlite3_total_changes(bd);
			int paso;
			while ((paso = sqlite3_step(sentencia)) == SQLITE_ROW)
			{
				object[] fila = new object[n];
				for (int i = 0; i < n; i++)
				{
					switch (sqlite3_column_type(sentencia, i))
					{
						case 1: fila[i] = sqlite3_column_int64(sentencia, i); break;
						case 2: fila[i] = sqlite3_column_double(sentencia, i); break;
						case 5: fila[i] = null; break;
						default: fila[i] = Marshal.PtrToStringUni(sqlite3_column_text16(sentencia, i), sqlite3_column_bytes16(sentencia, i) / 2); break;
					}
				}
				r.filas.Add(fila);
			}
			if (paso != SQLITE_DONE)
				throw new Exception(Marshal.PtrToStringUni(sqlite3_errmsg16(bd)));
			// A statement that returns columns counts its rows here, not the changes it made.
			r.afectadas = n > 0 ? r.filas.Count : sqlite3_total_changes(bd) - antes;
			return r;
		}
	}
}
