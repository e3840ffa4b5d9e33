/*
 * Runs SQL text against a SqlConnection supplied by the caller, either as a command with no
 * results or as a query whose rows fill a DataSet. Every method opens the connection through
 * checkConnection only when it is closed. Each method disposes its command in a finally block and
 * leaves the connection open for the caller. The methods differ in how they handle errors:
 * InsertDataBase shows a message box, queryDatabase and fillTypedDataSet pass errors up, and
 * getDataSetQuery returns whatever it filled.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Asistente_importacion_lannotor2
{
	/// <summary>
	/// Summary description for BdDriver.
	/// </summary>
	public class BdDriver
	{
		public void InsertDataBase(ref string sSql, ref SqlConnection myConnection)
		{
			SqlCommand sqlCommand = new SqlCommand(sSql,myConnection);
			try
			{
                checkConnection(ref  myConnection);			
                sqlCommand.ExecuteNonQuery();
			}
			catch(Exception)
			{
				// Any failure to open or execute ends here, so the caller gets no exception or
				// return value that tells it the statement failed.
				MessageBox.Show("No se puede eliminar el registro seleccionado pues tiene elementos asociados", "Erro",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			finally
			{
              sqlCommand.Dispose();
			}
		}

		public void queryDatabase(ref string sSql, ref SqlConnection myConnection)
		{
			SqlCommand sqlCommand = new SqlCommand(sSql, myConnection);
			try
			{	
				checkConnection(ref myConnection);
				sqlCommand.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
					throw ex;
			}
			finally
			{
               sqlCommand.Dispose();
			}
		}



		public DataSet getDataSetQuery(ref String sSql, SqlConnection myConnection)
		{
            
			DataSet myDataSet = new DataSet();
			SqlCommand sqlCommand = new SqlCommand(sSql, myConnection);
			try
			{	
				checkConnection(ref myConnection);
				SqlDataAdapter daData = new SqlDataAdapter(sqlCommand);
				// Fill puts the result set in a table named MyTable. On failure the empty catch
				// below drops the error and the DataSet is still returned.
				daData.Fill(myDataSet,"MyTable");
			}
			catch(Exception)
			{
			}
			finally
			{
				sqlCommand.Dispose();
			}
			return myDataSet;
		}

		/// <summary>
		/// Rows are added to the table named tablename in the caller's DataSet. Fill creates that
		/// table if it does not exist. Any error is passed on to the caller.
		/// </summary>
		public void fillTypedDataSet(string sSql, ref DataSet myDataSet,string tablename, ref SqlConnection myConnection)
		{
			SqlCommand sqlCommand = new SqlCommand(sSql, myConnection);
			
			try
			{	
				checkConnection(ref myConnection);
				SqlDataAdapter daData = new SqlDataAdapter(sqlCommand);
				daData.Fill(myDataSet,tablename);
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				sqlCommand.Dispose();
			}
		}

		private void checkConnection(ref SqlConnection myConnection)
		{
			if(myConnection.State == ConnectionState.Closed)
			{
				myConnection.Open();
			}
		}

		public bool exist(ref String sSql, SqlConnection myConnection)
		{
            DataSet dsGetDataSetQuery = getDataSetQuery(ref sSql, myConnection);
			// Tables[0] is the MyTable table filled by getDataSetQuery, so one or more returned
			// rows gives true and zero rows gives false.
			if (dsGetDataSetQuery.Tables[0].Rows.Count > 0)
				return true;
			return false;
		}
	}
}
