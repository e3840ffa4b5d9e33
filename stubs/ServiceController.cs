// Stand-in for Windows service control (Mono's ServiceController throws NotImplementedException).
// It knows only the service MSSQL$LANNOTOR2, installed unless a test clears Instalado: Running while
// the SQL Server stand-in answers, and Start starts that stand-in in this process.
using System;
using Sustitutos;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		StartPending = 2,
		StopPending = 3,
		Running = 4,
		ContinuePending = 5,
		PausePending = 6,
		Paused = 7
	}

	public class ServiceController
	{
		private string nombre;
		private ServiceControllerStatus estado;

		const string Servicio = "MSSQL$LANNOTOR2";

		public static bool Instalado = true;

		public ServiceController(string name)
		{
			nombre = name;
		}

		public static ServiceController[] GetServices()
		{
			return Instalado ? new[] { new ServiceController(Servicio) } : new ServiceController[0];
		}

		public string ServiceName
		{
			get { return nombre; }
		}

		/// <summary>
		/// As on Windows, the status read is kept until the next Refresh.
		/// </summary>
		public ServiceControllerStatus Status
		{
			get
			{
				Comprobar();
				if (estado == 0)
					estado = ServidorSql.Responde() ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
				return estado;
			}
		}

		public void Refresh()
		{
			estado = 0;
		}

		public void Start()
		{
			Comprobar();
			ServidorSql.Arrancar();
		}

		private void Comprobar()
		{
			if (nombre != Servicio || !Instalado)
				throw new InvalidOperationException("Service " + nombre + " was not found on computer '.'.");
		}
	}
}
