/*
 * Defines a DataSet schema holding one table, ClientInfo, with three string columns. The
 * constructor builds the schema, so each new instance starts with that empty table ready for rows.
 */
namespace UFIDA.SpusMsDal
{	
    using UFIDA.SpusMsDal;
    using System.Data;


    /// <summary>
    /// ClientInfoData
    /// </summary>
    public class ClientInfoData : System.Data.DataSet{
      
      const string SPUS_CLIENTINFO_TABLE = "ClientInfo";
      const string client = "client";
      const string spname = "spname";
      const string setuptime = "setuptime";

      public ClientInfoData() {
         this.BuildDataTable();
      }
      private void  BuildDataTable() {
            DataTable ClientInfo = new DataTable(SPUS_CLIENTINFO_TABLE);
            DataColumnCollection Columns = ClientInfo.Columns;
            // Only the client column rejects DBNull; spname and setuptime may be left null when a
            // row is added.
            DataColumn testcolumn = Columns.Add(client, typeof(string));
            testcolumn.AllowDBNull = false;
            Columns.Add(spname, typeof(string));
            Columns.Add(setuptime, typeof(string));
            this.Tables.Add(ClientInfo);
      }
   }
}
