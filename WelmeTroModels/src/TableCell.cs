/*
 * Object model of an HTML table, cells inside rows inside a table, that Tbl.getHtml turns into
 * markup by string concatenation. Each id and style goes into a single-quoted attribute, attrs is
 * inserted as raw attribute text, and cell text is written as-is, so it can carry markup. DimCntr
 * and IsAbstract are not read by getHtml.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelmeTro.Models
{
    public class TblCell
    {
        public string id { get; set; }
        public string text { get; set; }
        public string attrs { get; set; }
        public string style { get; set; }
        public int DimCntr { get; set; }
        public bool IsAbstract { get; set; }

    }
    public class TblRow
    {
        public string id { get; set; }
        public string attrs { get; set; }
        public string style { get; set; }
        public List<TblCell> LstTblCells { get; set; }
        public TblRow()
        {
            LstTblCells = new List<TblCell>();
        }
    }
    public class Tbl
    {
        public string id { get; set; }
        public string attrs { get; set; }
        public string style { get; set; }
        public List<TblRow> LstTblRows { get; set; }
        public Tbl()
        {
            LstTblRows = new List<TblRow>();
        }
        /// <summary>
        /// With empty attrs, one row holding one cell gives &lt;table id='t'  style=''&gt;&lt;tr
        /// id='r'  style=''&gt;&lt;td id='c'  style=''&gt;x&lt;/td&gt;&lt;/tr&gt;&lt;/table&gt;,
        /// and a null id or style renders as an empty quoted value.
        /// </summary>
        public string getHtml() 
        {
            StringBuilder strb = new StringBuilder();
            strb.Append("<table id='" + this.id + "' " + this.attrs + " style='" + this.style + "'>");
            for (int rowcnt = 0; rowcnt < this.LstTblRows.Count; rowcnt++)
            {
                strb.Append("<tr id='" + LstTblRows[rowcnt].id + "' " + LstTblRows[rowcnt].attrs + " style='" + LstTblRows[rowcnt].style + "'>");
                for (int cellcount = 0; cellcount < LstTblRows[rowcnt].LstTblCells.Count; cellcount++)
                {
                    strb.Append("<td id='" + LstTblRows[rowcnt].LstTblCells[cellcount].id + "' " + LstTblRows[rowcnt].LstTblCells[cellcount].attrs + " style='" + LstTblRows[rowcnt].LstTblCells[cellcount].style + "'>" + LstTblRows[rowcnt].LstTblCells[cellcount].text + "</td>");
                }
                strb.Append("</tr>");
            }
            strb.Append("</table>");
            return strb.ToString();
        }
    }
}
