/*
 * Runs one SQL Server statement or stored procedure per object, chosen by a mode number, entirely
 * inside the constructor. Each constructor forwards to ConnectMe, which creates the connection and
 * hands off to one execute method. That method builds cmd with the timeout, opens the connection,
 * runs the command and keeps the result in a public field: myScalar, myDataSet, iIdentity or an
 * open myReader. Non-reader modes release the connection before the constructor returns, while
 * reader modes leave reader and connection open until close or Dispose.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient; 


namespace MivaVan {
    public class SqlObj:IDisposable {
        private SqlConnection con;
        private SqlDataAdapter myDataAdapter;
        public SqlCommand cmd;
        public DataSet myDataSet;
        public SqlDataReader myReader;
        public Object myScalar;
        /// <summary>
        /// Stays -1 unless an Execute-mode object was built with NeedIdentity true and the identity
        /// row could be read and converted.
        /// </summary>
        public int iIdentity=-1;
        /// <summary>
        /// In seconds. The constructor runs the statement itself, so a value assigned after
        /// construction never reaches that command.
        /// </summary>
        public int cmdTimeout = 3600;
        private Boolean GrabIdentity;
        /// <summary>
        /// Rewrites text for use inside a quoted literal: each single quote is doubled, so O'Brien
        /// becomes O''Brien, before the two loops below rewrite the result.
        /// </summary>
        public static String makeSQLSafe(String sqlStmt){
			string retval=sqlStmt.Replace("'","''");
			// One Replace pass can leave new pairs behind, so it repeats until none remain; a run
			// of dashes collapses to one, as '----' becomes '--' and then '-'.
			while (retval.IndexOf("--") != -1) {
                //remove comments
                retval=retval.Replace("--","-");
            }
            // IndexOf and Replace here are case-sensitive and need exactly one space, so only this
            // exact lowercase spelling becomes 'unionselect'.
            while (retval.IndexOf("union select") != -1) {
                //basic SQL injection protection
                retval=retval.Replace("union select","unionselect");
            }
			return retval;
        }
      
        
        //these go from most simple to most complex
        public enum SqlObjMode{
            Execute=1,
            Reader=2,
            DataSet=3,
            ProcExecute=4,
            ProcReader=5,
            ProcDataSet=6,
            Scalar=7,
            ParamExecute=8,
            ParamScalar=9
        };

        /*since you have to execute command once to get your identity, 
		 *we provide the option to use that first execution as the retrieval of the identity.
		 */

        public SqlObj(String szConnection, String sqlStmt, SqlParameter[] parms, Int32 mode, Boolean NeedIdentity){ //we need the bool
            GrabIdentity = NeedIdentity;
            ConnectMe(szConnection, sqlStmt, parms, mode, null);
        }
        public SqlObj(String szConnection, String sqlStmt, SqlParameter[] parms, SqlObjMode mode, Boolean NeedIdentity){
            GrabIdentity = NeedIdentity;
            ConnectMe(szConnection, sqlStmt, parms, GrabMode(mode), null);
        }

        public SqlObj(String szConnection, String sqlStmt, SqlParameter[] parms, Int32 mode, String MappingName, Boolean NeedIdentity){
            GrabIdentity = NeedIdentity;
            ConnectMe(szConnection, sqlStmt, parms, mode, MappingName);
        }

            public SqlObj(String szConnection, String sqlStmt, SqlParameter[] parms, Int32 mode){
                ConnectMe(szConnection, sqlStmt, parms, mode, null);
            }
        public SqlObj(String szConnection, String sqlStmt, SqlParameter[] parms, SqlObjMode mode){
            ConnectMe(szConnection, sqlStmt, parms, GrabMode(mode), null);
        }

        public SqlObj(String szConnection, String sqlStmt, SqlParameter[] parms, Int32 mode, String MappingName){
            ConnectMe(szConnection, sqlStmt, parms, mode, MappingName);
        }
        /// <summary>
        /// A failed statement releases the connection and its exception reaches the caller, so no
        /// default or partly filled result is taken for a valid one.
        /// </summary>
        private void ConnectMe(String szConnection, String sqlStmt, SqlParameter[] parms, Int32 mode, String MappingName) {
            try {
                con = new SqlConnection(szConnection);
                // A mode matching no case runs nothing: the connection is created but never
                // opened, and every result field keeps its default.
                switch(mode) {
                    case (int)SqlObjMode.Execute:
						executeSql(sqlStmt, parms);
                        break;
                    case (int)SqlObjMode.Reader:
						execSqlReader(sqlStmt, parms);
                        break;
                    // The connection is not opened here; SqlDataAdapter.Fill opens a closed
                    // connection itself and closes it again afterwards.
                    case (int)SqlObjMode.DataSet:
						execSqlDataSet(sqlStmt, MappingName);
                        break;
                    case (int)SqlObjMode.ProcExecute:
						executeProc(sqlStmt, parms);
                        break;
                    case (int)SqlObjMode.ProcReader:
						executeProcReader(sqlStmt, parms);
                        break;
                    case (int)SqlObjMode.ProcDataSet:
						executeProcDataSet(sqlStmt, MappingName, parms);
                        break;
                    case (int)SqlObjMode.Scalar:
						executeScalar(sqlStmt, parms);
                        break;
                    case (int)SqlObjMode.ParamExecute:
						executeSqlParam(sqlStmt, parms);
                        break;
                    case (int)SqlObjMode.ParamScalar:
						executeScalarParam(sqlStmt, parms);
                        break;
                }
            }catch {
                close();
                throw;
            }
        }
        //just make sure db connection is closed
        public void Dispose() {
            close();            
        }

        /// <summary>
        /// Releases reader, adapter, command and connection, the reader first because it holds the
        /// connection busy; errors while closing the reader or connection are swallowed so the rest
        /// is still released. myScalar and myDataSet are left in place so results outlive the
        /// connection.
        /// </summary>
        private void closelocal() {
            if (myReader != null) {
                try{
                    myReader.Close();
                }catch{}
                myReader=null;
            }
			if (myDataAdapter!=null){
				myDataAdapter.Dispose();
				myDataAdapter=null;
			}
			if (cmd!=null){
                cmd.Dispose();
                cmd = null;
            }
            if (con != null) {
                try {
                    con.Close();
                }
                catch { }
                con.Dispose();
                con = null;
            }
        }
		/// <summary>
		/// Extends closelocal by also dropping the stored results; Dispose calls this, so a DataSet
		/// taken from this object is disposed along with it.
		/// </summary>
		public void close(){
            closelocal();
            if (myScalar != null) {
                myScalar = null;
            }
			if (myDataSet!=null){
				myDataSet.Dispose();
				myDataSet=null;
			}
		}
        private void executeScalar(String sqlStmt, SqlParameter[] parms) {
            cmd = new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            if (parms != null) cmd.Parameters.AddRange(parms);
            con.Open();
            // ExecuteScalar gives the first column of the first row, or null when no row came
            // back; a database NULL arrives as DBNull and is turned into null below, so callers
            // need only test for null.
            myScalar = cmd.ExecuteScalar();
            if (myScalar !=null){
                if (myScalar.GetType().ToString() == "System.DBNull") {
                    myScalar = null;
                }
            }
            closelocal();
        }

        private void executeSql(String sqlStmt, SqlParameter[] parms) {
			cmd=new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            if (parms != null) cmd.Parameters.AddRange(parms);
            con.Open();
            // Without an identity, ExecuteNonQuery is enough; with one, the appended select makes
            // the batch return a row, so a reader is needed to read it.
            if (!GrabIdentity)
                cmd.ExecuteNonQuery();
            else {
                // The identity is selected in the statement's own batch with scope_identity():
                // @@identity would give the key of a row that a trigger inserted. A failure to read
                // it leaves iIdentity at -1.
                cmd.CommandText += ";select scope_identity()";
                myReader=cmd.ExecuteReader();
                try{
                    myReader.Read();                    
                    // When scope_identity() yields NULL, for instance because nothing was
                    // inserted, ToString gives an empty string, Convert throws, and the catch
                    // keeps iIdentity at -1.
                    iIdentity=Convert.ToInt32(myReader[0].ToString());                                      
                }catch {}
            }
            // close rather than closelocal, since nothing but iIdentity is kept from this path and
            // close leaves that field alone.
            close();
        }

        private void execSqlReader(String sqlStmt, SqlParameter[] parms){
            cmd = new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            if (parms != null) cmd.Parameters.AddRange(parms);
            con.Open();
            // The reader is left open on an open connection; the caller reads myReader and must
            // call close or Dispose to release both.
            myReader = cmd.ExecuteReader();
        }

        private void execSqlDataSet(String sqlStmt, String MappingName) {
            cmd = new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            myDataAdapter = new SqlDataAdapter(cmd);
            myDataSet = new DataSet();
            if (MappingName != null){
                myDataAdapter.Fill(myDataSet, MappingName);
            } else {
                myDataAdapter.Fill(myDataSet);
            }
            closelocal();
        }

        /// <summary>
        /// Same flow as Execute, but parameters are added one at a time and GrabIdentity is not
        /// consulted, so iIdentity stays -1.
        /// </summary>
        private void executeSqlParam(String sqlStmt, SqlParameter[] parms) {
			cmd=new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            if (parms!=null){
				for (int i=0;i<parms.Length;i++){
					cmd.Parameters.Add(parms[i]);
				}
            }    
			con.Open();
			cmd.ExecuteNonQuery();
            close();
        }
        /// <summary>
        /// Same as executeScalar apart from adding parameters one by one; DBNull again becomes
        /// null, and closelocal keeps myScalar for the caller.
        /// </summary>
        private void executeScalarParam(String sqlStmt, SqlParameter[] parms) {
            cmd = new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            if (parms != null) {
                for (int i = 0; i < parms.Length; i++) {
                    cmd.Parameters.Add(parms[i]);
                }
            }
            con.Open();
            myScalar = cmd.ExecuteScalar();
            if (myScalar != null) {
                if (myScalar.GetType().ToString() == "System.DBNull") {
                    myScalar = null;
                }
            }
            closelocal();
        }
        /// <summary>
        /// With CommandType.StoredProcedure, sqlStmt is taken as the procedure name and parms are
        /// bound as its arguments.
        /// </summary>
        private void executeProc(String sqlStmt, SqlParameter[] parms) {
            cmd=new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            cmd.CommandType=CommandType.StoredProcedure;
            if (parms!=null){
                for (int i=0;i<parms.Length;i++){
                    cmd.Parameters.Add(parms[i]);
                }
            }
            con.Open();
            cmd.ExecuteNonQuery();
            close();
        }
        /// <summary>
        /// As with execSqlReader, the reader and its connection stay open until the caller calls
        /// close or Dispose.
        /// </summary>
        private void executeProcReader(String sqlStmt, SqlParameter[] parms){
            cmd = new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            cmd.CommandType = CommandType.StoredProcedure;
            if (parms!=null){
                for (int i=0;i<parms.Length;i++){
                    cmd.Parameters.Add(parms[i]);
                }
            }
            con.Open();
            myReader = cmd.ExecuteReader();
        }
        /// <summary>
        /// Stored-procedure form of execSqlDataSet; Fill opens and closes the connection, and
        /// closelocal then frees the adapter and command while keeping myDataSet.
        /// </summary>
        private void executeProcDataSet(String sqlStmt, String MappingName, SqlParameter[] parms)
        {
            cmd = new SqlCommand(sqlStmt, con);
            cmd.CommandTimeout = cmdTimeout;
            cmd.CommandType = CommandType.StoredProcedure;
            if (parms!=null){
                for (int i=0;i<parms.Length;i++){
                    cmd.Parameters.Add(parms[i]);
                }
            }
            myDataAdapter = new SqlDataAdapter(cmd);
            myDataSet = new DataSet();
            if (MappingName != null){
                myDataAdapter.Fill(myDataSet, MappingName);
            } else {
                myDataAdapter.Fill(myDataSet);
            }
            closelocal();
        }
        /// <summary>
        /// Maps each enum member to its own numeric value, which is what a cast would give; a value
        /// outside the enum yields 0, which ConnectMe matches to no case.
        /// </summary>
        private Int32 GrabMode(SqlObjMode mode){
            Int32 retval=0;
            switch(mode){
                case SqlObjMode.Execute:
                    retval=(int)SqlObjMode.Execute;
                    break;
                case SqlObjMode.Reader:
                    retval=(int)SqlObjMode.Reader;
                    break;
                case SqlObjMode.DataSet:
                    retval=(int)SqlObjMode.DataSet;
                    break;
                case SqlObjMode.ProcExecute:
                    retval=(int)SqlObjMode.ProcExecute;
                    break;
                case SqlObjMode.ProcReader:
                    retval=(int)SqlObjMode.ProcReader;
                    break;
                case SqlObjMode.ProcDataSet:
                    retval=(int)SqlObjMode.ProcDataSet;
                    break;
                case SqlObjMode.Scalar:
                    retval=(int)SqlObjMode.Scalar;
                    break;
                case SqlObjMode.ParamExecute:
                    retval=(int)SqlObjMode.ParamExecute;
                    break;
                case SqlObjMode.ParamScalar:
                    retval=(int)SqlObjMode.ParamScalar;
                    break;
            }
            return retval;
        }
    }
}
