/*
 * Builds the SQL text for the app's server-side lookups and writes, and hands it to the helpers
 * inherited from dll. read and read1 take a cloud argument, read3 takes a cloud and a database or
 * company code, dataread takes neither, and insert and insert1 run stored procedures from paired
 * name and value arrays. Free-text values are spliced into quoted literals after esc doubles their
 * quotes. Single ids and comma lists are sent as @p placeholders, with their values passed beside
 * the query. Each method returns whatever its helper returns, and no reader is read or closed
 * here.
 */
using System;
using System.Linq;

using System.Data;
using System.Data.SqlClient;

using Mono.Data.Sqlite;
using SQLite;

namespace EVSAVEL
{
    class bll: dll
    {
        /// <summary>
        /// Doubles every single quote, so a value such as O'Neil becomes O''Neil and stays inside
        /// the quoted SQL literal it is spliced into. Null passes through as null, which string
        /// concatenation then turns into an empty literal ''.
        /// </summary>
        private static string esc(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        // The parameters @p0, @p1, ... for a comma-separated list of values, bound by read3 in that order.
        private static string inlist(string list)
        {
            // Split keeps empty entries, so "3,7" gives @p0,@p1, "5" gives @p0, and an empty
            // string still gives one @p0. The callers pass the same Split result as the values,
            // which keeps the count and order equal.
            return string.Join(",", list.Split(',').Select((value, i) => "@p" + i));
        }
        public SqlDataReader viewcompany(string id,string cloud)
        {
            // Only companies of the given client under application id 44 are listed, and distinct
            // drops repeated rows.
            return read("SELECT distinct companyid,COMPANYCODE,COMPANYNAME FROM TBLCOMPANY WHERE  CLIENTId='" + esc(id) + "' and applicationid=44",cloud);
        }
        public DataTable viewcompany1(string id, string cloud)
        {
            return read1("SELECT distinct companyid,C.COMPANYCODE,C.COMPANYNAME FROM TBLCLIENTREGN R,TBLCOMPANY C WHERE C.CLIENTID=R.CLIENTID AND R.CLIENTId='" + esc(id) + "'", cloud);
        }
        public SqlDataReader readlogin(string cloud, string database, string uname, string pwd)
        {
             // A row comes back only when both the user name and the password match, and select *
             // returns every column of the matching user.
             return  read3 ("select * from tblUserMaster where UserName='" + esc(uname) + "' and pwd='" + esc(pwd) + "'",cloud,database);
        }
        public SqlDataReader viewsale(string cloud, string database, string fdate, string todate)
        {
            // BETWEEN includes both end dates. Sales are summed per voucher type, so each VCHTYPE
            // yields one row of service, sale and bill totals. The date strings are compared as
            // the server interprets them.
            return read3("SELECT  MASTERTABLE.VCHTYPE AS VCHTYPE,SUM(MASTERTABLE.SERVICEAMOUNT) AS SERVICEAMOUNT,SUM(MASTERTABLE.SALEAMOUNT) AS SALEAMOUNT,SUM(MASTERTABLE.BILLAMT) AS BILLAMT from Sales as MasterTable    Where  MasterTable.VchDate between '" + esc(fdate) + "' and '" + esc(todate) + "'  GROUP BY MASTERTABLE.VCHTYPE", cloud, database);
        }
        public SqlDataReader getcompanycode(string name, string cloud)
        {
            return read("select companycode from tblcompany where companyname='" + esc(name) + "'", cloud);
        }
        public SqlDataReader countcompany(string id, string cloud)
        {
            // Returns a single row whose id column holds the number of companies of the client, or
            // 0 when it has none.
            return read("SELECT count(companyid) as id FROM TBLCOMPANY  WHERE CLIENTID='" + esc(id) + "'", cloud);
        }

        public int insertimei(string CLIENTID, string IMEI, string DATE, string MOBILE, string EMAIL,string status)
        {
            // The names and values arrays pair up by index, so a new parameter must be added at
            // the same position in both.
            string[] param = new string[] { "@clientid","@imei", "@date", "@mobile", "@email", "@status" };
            string[] values = new string[] { CLIENTID, IMEI, DATE, MOBILE, EMAIL, status};
            return insert1("sp_inserterpconnect", param, values);

        }
        public SqlDataReader getclientwithimei(string imei,string clientid)
        {
            // Goes through dataread, which takes no cloud or database argument, unlike the other
            // lookups.
            return dataread("select * from tblErpConnectRegn where CLIENTID='"+esc(clientid)+"' and IMEI='"+esc(imei)+"'");
        }
        public SqlDataReader viewvouchertype(string cloud,string code)
        {
            return read3("select VchTypeID,VchType,numberingcode,SubWindowCategoryIDs from tblVchType where ParentID in(51,53)", cloud,code);
        }
        public SqlDataReader viewcostcentre(string  cloud,string code)
        {
            return read3("select CCName from tblCostCentre", cloud, code);
        }
        public SqlDataReader viewcostcentrename(string cloud, string code,string costname)
        {
            return read3("select CCID from tblCostCentre where CCName='"+esc(costname)+"'", cloud, code);
        }
        public SqlDataReader viewcustomer(string cloud, string code,string name)
        {
            SqlDataReader sr;
            // An empty name lists active customers other than LIDs 45 to 48. Any other name, null
            // included, takes the search branch, which has no ActiveStatus filter and returns only
            // LID and LName.
            if (name == "")
            {
                sr = read3("select LID,LName,Address,Phone from tblLedger where GroupName='CUSTOMER' and  LID not in(45,46,47,48) and ActiveStatus=1 order by LName", cloud, code);
            }
            else
            {
                // The name matches anywhere in LName. esc handles quotes only, so a % or _ in name
                // still acts as a LIKE wildcard, and a null name gives '%%', which matches every
                // non-null LName.
                sr = read3("select LID,LName from tblLedger where GroupName='CUSTOMER' and LName like '%"+esc(name)+"%'  order by LName", cloud, code);
            }
            return sr;
        }

        public SqlDataReader viewcustomerupdate(string cloud, string code,string lid)
        {
            // Returns customers whose LID is not in the list; for example, "12,15" excludes those
            // two. inlist and Split must see the same string so that each placeholder gets its
            // value.
            return read3("select LID,LName,Address,Phone from tblLedger where GroupName='CUSTOMER' and Lid not in(" + inlist(lid) + ")  order by LName", cloud, code, lid.Split(','));
        }
        public SqlDataReader viewcategoryupdate(string cloud, string code, string cid)
        {
            return read3("select CategoryID,Category from tblCategories where CategoryID not in(" + inlist(cid) + ")  order by Category", cloud, code, cid.Split(','));
        }
        public SqlDataReader viewitemupdate(string cloud, string code, string itemid)
        {
            return read3("select ItemID,ItemName,ItemCode,CategoryID,Srate from tblItemMaster where ItemID not in(" + inlist(itemid) + ") ", cloud, code, itemid.Split(','));
        }
        public SqlDataReader viewuserupdate(string cloud, string code, string uname)
        {
            return read3("select UserName,pwd,GroupID from tblUserMaster where UserName not in(" + inlist(uname) + ")", cloud, code, uname.Split(','));
        }
        public SqlDataReader viewcategory(string cloud, string code)
        {
            return read3("select CategoryID,Category from tblCategories", cloud, code);
        }
        public SqlDataReader insertusermaster(string cloud, string code)
        {
            return read3("select UserName,pwd,GroupID,EmpID,KOTVchTypeID,KOTPrefix from tblUserMaster", cloud, code);
        }
        public SqlDataReader insertcompany(string cloud, string code)
        {
            return read3("select CompanyName,CompanyCode from tblUserMaster", cloud, code);
        }

        public SqlDataReader insertitem(string cloud, string code)
        {
            return read3("select ItemID,ItemName,ItemCode,CategoryID,Srate from tblItemMaster where activestatus=1", cloud, code);
        }
        
        public SqlDataReader viewcustomerdetails(string cloud, string code,string lid)
        {
            // The single id is bound as @p0, so it needs no escaping.
            return read3("select LName,Address,Phone from tblLedger where GroupName='CUSTOMER' and LID=@p0 order by LName", cloud, code, lid);

        }   

        public SqlDataReader viewitem(string cloud, string code, string id,string search,string name)
        {
            SqlDataReader sr;
            // A search of "0" lists the whole category. Any other value adds a substring match on
            // ItemName, with the same LIKE rules as viewcustomer.
            if (search == "0")
            {
                sr = read3("select ItemID,ItemCode,ItemName,Srate from tblItemMaster where CategoryID=@p0", cloud, code, id);
            }
            else
            {
                sr = read3("select ItemID,ItemCode,ItemName,Srate from tblItemMaster where CategoryID=@p0 and ItemName like '%"+esc(name)+"%'", cloud, code, id);
            }
            return sr;
        }
        public SqlDataReader viewrate(string cloud, string code, string name)
        {
            // The name argument is bound as the ItemId.
            return read3("select Srate from tblItemMaster where ItemId=@p0", cloud, code, name);
        }

        public int sync(string itemid, string rate, string qty, string status,string orderno,string TID,string CID,string WID,string VchID,string username,string date,string InstructionId,string InvNumber,string cloud,string database)
        {

            // Thirteen names and thirteen values are paired by index into sp_sync; @date and
            // @username sit in the same positions as date and username.
            string[] param = new string[] { "@itemid", "@rate", "@qty", "@status", "@orderno", "@TID", "@CID", "@WID", "@VchID", "@date", "@username","@InstructionId","@InvNumber" };
            string[] values = new string[] { itemid, rate, qty, status, orderno, TID, CID, WID, VchID, date, username,InstructionId,InvNumber };
            return insert("sp_sync", param, values, cloud, database);
            
        }
        public int updateKOT(string orderNo,string cloud,string database)
        {
            string[] param = new string[] {"@orderNo"};
            string[] values = new string[] { orderNo };
            return insert("sp_update",param,values,cloud,database);
        }
        public SqlDataReader syncstatusview(string cloud, string code)
        {
            return read3("select sortnumber from tblOrder where status='0'", cloud, code);
        }
        public SqlDataReader viewvworders1(string cloud, string code,string waiterID)
        {
            return read3("select * from vwOrders where WaiterID=@p0",cloud, code, waiterID);
        }
        public SqlDataReader viewvworderstatus(string cloud, string code, string orderno)
        {
            return read3("select * from vwOrders where orderno='"+esc(orderno)+"'", cloud, code);
        }
        public SqlDataReader viewvworders(string cloud, string code, string waiterID,string tablename,string chairid,string OrderNo)
        {
            return read3("select * from vwOrders where WaiterID=@p0 and tablename='"+esc(tablename)+"' and orderno='"+esc(OrderNo)+"'", cloud, code, waiterID);
        }
        public SqlDataReader syncstatusview1(string cloud, string code)
        {
            // Gives one row per vchtypeid with its highest sortnumber. An empty tblOrder yields no
            // rows rather than a 0 row, since GROUP BY then has no groups.
            return read3("select isnull(max(sortnumber),0) as orderno ,isnull(vchtypeid,0) as vchtypeid from tblOrder group by vchtypeid", cloud, code);
        }
        public SqlDataReader viewTable(string cloud, string code)
        {
            // A ccid of 0 is reported as 1, so a table stored with ccid 0 comes back with ccid 1;
            // other values pass unchanged.
            return read3("select TableID,TableName,PriceListID,(CASE WHEN ccid =0 THEN 1 else ccid end) as ccid from tblTable", cloud, code);
        }
        public SqlDataReader viewWaiter(string cloud, string code)
        {
            return read3("select EmpID,Name from tblEmployee where blnSalesStaff =1 and Active=1", cloud, code);
        }
        public SqlDataReader viewsplInstruction(string cloud, string code)
        {
            // isnull makes a NULL intMode count as 0, so such rows are listed too, and the list is
            // sorted by instruction text.
            return read3("Select distinct ID,SplInstruction From tblSplInstruction where isnull(intMode,0)=0 order by SplInstruction", cloud, code);
        }
        public SqlDataReader viewPriceList(string cloud, string code)
        {
            return read3("select PLID,PriceList,PLSrate,ItemID from tblPriceList", cloud, code);
        }
    }
}
