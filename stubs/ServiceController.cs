// Sustituto del control de servicios de Windows (el ServiceController de Mono lanza NotImplementedException).
// Solo conoce el servicio MSSQL$LANNOTOR2: está en marcha mientras el sustituto de SQL Server contesta,
// y Start arranca ese sustituto en este proceso.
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

		public ServiceController(string name)
		{
			nombre = name;
		}

		/// <summary>
		/// Como el de Windows, guarda el estado leído hasta el próximo Refresh.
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
			if (nombre != "MSSQL$LANNOTOR2")
				throw new InvalidOperationException("Service " + nombre + " was not found on computer '.'.");
		}
	}
}
