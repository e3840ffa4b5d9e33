/*
 * Holds one shared SQL Server connection to the QUIOSCO database and can take that database
 * offline or online through a separate connection to MASTER. Instance creates a single object on
 * the first call and returns it afterwards. getConnection creates the shared connection when
 * needed and opens it. closeConnection closes the connection and clears the field, so the next
 * getConnection builds a new one. setOffLine and setOnline first close the shared connection, then
 * run ALTER DATABASE on a new MASTER connection that they dispose at the end.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Threading;

namespace Asistente_importacion_lannotor2
{
	/// <summary>
	/// Summary description for ConnBDManager.
	/// </summary>
	public class ConnBDManager:IDisposable
	{
		/// <summary>
		/// Both strings use the LANNOTOR2 instance with Windows authentication. MASTER is used to
		/// change the state of QUIOSCO from outside that database.
		/// </summary>
		public const String MasterConnStr = "Server=(local)\\LANNOTOR2;Trusted_Connection=yes;Database=MASTER";
		public const String ConnStr = "Server=(local)\\LANNOTOR2;Trusted_Connection=yes;Database=QUIOSCO";		
		
		private SqlConnection myConnection;
		private string sConn  = ConnStr;
		private string masterSConn  = MasterConnStr;		
	

		private ConnBDManager()
		{			
		}

        static public ConnBDManager instance;
		static public bool created = false;
		/// <summary>
		/// The first call creates the shared instance. Later calls return it for as long as created
		/// stays true.
		/// </summary>
		static internal ConnBDManager Instance()
		{
			if (!created)
			{
				instance = new ConnBDManager();
				created = true;
				return instance;
			}
			else
				return instance;
		}

		public SqlConnection getConnection()
		{
			if (myConnection == null)
				myConnection = new SqlConnection(sConn);
			if(myConnection.State == ConnectionState.Closed)
			{
				try
				{
					// Open failures are swallowed, so the returned connection may still be closed;
					// BdDriver's checkConnection tries to open it again before each command.
					myConnection.Open();
				}
				catch(Exception)
				{
				}
			}			
			return myConnection; 
		}

		public SqlConnection getMasterConnection()
		{
			// A new connection is created on each call and not stored; the caller owns it and must
			// dispose it.
			SqlConnection myConnection = new SqlConnection(masterSConn);	
			myConnection.Open();
			return myConnection;
		}

		public void closeConnection()
		{
			if (myConnection!=null)
			{
				if (myConnection.State!=ConnectionState.Closed)
				 {
					try
					{	
				    	myConnection.Close();	
					}
					catch(Exception)
					{}
				}
				// Clearing the field makes the next getConnection build a fresh SqlConnection from
				// sConn.
				myConnection = null;
			}
		}

		public bool testConnection()
		{
			String myQuery = "SELECT 1";
			try
			{
					BdDriver myDataBaseDriver = new BdDriver();					
					if(myDataBaseDriver.getDataSetQuery(ref myQuery,ConnBDManager.Instance().getConnection()).Tables[0]==null)
						return false;
							return true;
			}
			catch(Exception)
			{
			}
			return false;
		}
		
		public void waitCloseTimeout()
		{
			// ConnectionTimeout is in seconds, so a value of 15 gives a 15000 ms sleep.
			if(myConnection!=null)
			Thread.Sleep(myConnection.ConnectionTimeout*1000);
		}

		public void setOffLine()
		{
			
			SqlCommand myCmd= null;
			SqlConnection myConnection = null;
			try
			{
				ConnBDManager.Instance().closeConnection();
				myConnection = ConnBDManager.Instance().getMasterConnection();				
				// WITH ROLLBACK IMMEDIATE rolls back the open transactions of other sessions, so
				// the state change does not wait for them. Errors are swallowed, so the caller is
				// not told whether the change succeeded.
				myCmd = new SqlCommand(" ALTER DATABASE [QUIOSCO] set OFFLINE WITH ROLLBACK IMMEDIATE", myConnection);				
				myCmd.ExecuteNonQuery();				
			}
			catch(Exception )
			{
			}
			finally
			{
				if (myCmd != null)
					myCmd.Dispose();
				if (myConnection != null)
					myConnection.Dispose();
			}
		}
		public void setOnline()
		{
			
			SqlCommand myCmd= null;
			SqlConnection myConnection = null;
			try
			{
				ConnBDManager.Instance().closeConnection();
				myConnection = ConnBDManager.Instance().getMasterConnection();				
				myCmd = new SqlCommand("  ALTER DATABASE [QUIOSCO] set ONLINE WITH ROLLBACK IMMEDIATE", myConnection);				
				myCmd.ExecuteNonQuery();				
			}
			catch(Exception )
			{
			}
			finally
			{
				if (myCmd != null)
					myCmd.Dispose();
				if (myConnection != null)
					myConnection.Dispose();
			}
		}
		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion
	}
}
