/*
 * Converts a DataTable into a new ClsTableStruct that holds the column names and every row's cell
 * values as strings, in matching column order.
 */
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace CommonClass
{
    public class ClsTableStruct
    {
        public List<string>? ObjPubLstStrClmnNames { get; set; }
        public List<List<string>>? ObjPubLstLstStrData { get; set; }

        public IEnumerable<MapTablesIsGroup> PropPubMapGroups {  get; set; }

        /// <summary>
        /// Builds and returns a new instance, leaving the one it is called on untouched.
        /// </summary>
        public ClsTableStruct FunPubAllGetTblStructData(DataTable ObjLocDtTblData)
        {
            ClsTableStruct ObjLocClsTableStruct = new();
            ObjLocClsTableStruct.ObjPubLstStrClmnNames = ObjLocDtTblData.Columns.Cast<DataColumn>().Select(dr => dr.ColumnName).ToList();
            List<List<string>> ObjLocLstLstObjData = new();
            foreach(DataRow dr in ObjLocDtTblData.Rows)
            {
                List<string> ObjLocLstObjObjItem = new();
                foreach(string ObjLocStrClmnNmsItem in ObjLocClsTableStruct.ObjPubLstStrClmnNames)
                {
                    // Reading each cell by column name gives every inner list one entry per
                    // column, in the same order as ObjPubLstStrClmnNames.
                    ObjLocLstObjObjItem.Add(dr[ObjLocStrClmnNmsItem].ToString());
                }
                ObjLocLstLstObjData.Add(ObjLocLstObjObjItem);
            }
            ObjLocClsTableStruct.ObjPubLstLstStrData = ObjLocLstLstObjData;
            return ObjLocClsTableStruct;
        }
    }
}
