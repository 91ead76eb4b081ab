/*
 * Table layouts for the local SQLite file, declared as sqlite-net classes. ok_Click in
 * MainActivity drops each table by name and recreates it with CreateTable, so a class's name is
 * its table name and its public properties are its columns. Every table gets an auto-increment
 * integer key stored in a column named _Id, separate from any ID value downloaded from the cloud.
 * Renaming a class or a property changes the schema that raw SQL elsewhere depends on, such as the
 * TABLELOGIN and TABLEIMEI statements in MainActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SQLite;


namespace EVSAVEL
{
    class TABLEORDER
    {
        /// <summary>
        /// Column maps the key property id to the column _Id, so raw SQL must use _Id for the key.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        /// <summary>
        /// In sqlite-net, MaxLength only shapes the declared type of string columns and has no
        /// effect on int or decimal properties. SQLite does not enforce declared string lengths, so
        /// longer text is stored whole.
        /// </summary>
        [MaxLength(15)]
        public string InvNo { get; set; }
        [MaxLength(15)]
        public int AutoNum { get; set; }
        [MaxLength(30)]
        public string InvDate { get; set; }
        [MaxLength(15)]
        public int VchType { get; set; }
        [MaxLength(30)]
        public int TableID { get; set; }
        /// <summary>
        /// sqlite-net stores decimal properties as float (REAL), so amounts are held as binary
        /// floating point in the file and can come back with small rounding differences.
        /// </summary>
        [MaxLength(30)]
        public decimal GrossAmt { get; set; }
        [MaxLength(30)]
        public decimal BillAmt { get; set; }
        [MaxLength(15)]
        public int ccid { get; set; }
        [MaxLength(15)]
        public int PLid { get; set; }
        [MaxLength(15)]
        public int ROWCOUNT { get; set; }



    }
    class TABLEORDERITEM
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]

        public int id { get; set; }

        [MaxLength(15)]
        public int InvID { get; set; }

        [MaxLength(15)]
        public string InvNo { get; set; }
        [MaxLength(15)]
        public int ItemId { get; set; }
        [MaxLength(15)]
        public string ItemName { get; set; }
        [MaxLength(15)]
        public int Qty { get; set; }
        [MaxLength(15)]
        public decimal Rate { get; set; }
        /// <summary>
        /// InstructionID is text here, while TABLESPLINSTRUCTION keys instructions by an integer
        /// ID.
        /// </summary>
        [MaxLength(30)]
        public string InstructionID { get; set; }
        [MaxLength(15)]
        public string Instruction { get; set; }

        [MaxLength(30)]
        public decimal TaxAmount { get; set; }
        [MaxLength(30)]
        public decimal Amount { get; set; }
        [MaxLength(30)]
        public string BatchCode { get; set; }
        [MaxLength(30)]
        public decimal OriginalRate { get; set; }
        [MaxLength(15)]
        public int ItemDiscountPer { get; set; }
        [MaxLength(15)]
        public decimal ItemDiscountAmt { get; set; }
        [MaxLength(15)]
        public int RateInclusive { get; set; }
        [MaxLength(15)]
        public decimal SRate { get; set; }
        [MaxLength(15)]
        public decimal ITaxableAmount { get; set; }
        [MaxLength(15)]
        public decimal INetAmount { get; set; }
        [MaxLength(15)]
        public int TaxClassID { get; set; }
        [MaxLength(15)]
        public int LID { get; set; }


    }

    /// <summary>
    /// Every column here is text, including Rate, qty and the IDs, so numeric use needs parsing
    /// first.
    /// </summary>
    class TABLETEMP {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public string ItemName { get; set; }
        [MaxLength(30)]
        public string Rate { get; set; }
        [MaxLength(30)]
        public string qty { get; set; }
        [MaxLength(15)]
        public string ItemId { get; set; }
        [MaxLength(15)]
        public string TableID { get; set; }
        [MaxLength(15)]
        public string ChairID { get; set; }
        [MaxLength(15)]
        public string VchID { get; set; }
        [MaxLength(15)]
        public string WaiterID { get; set; }
        [MaxLength(15)]
        public string InstructionID { get; set; }
        [MaxLength(15)]
        public string Instruction { get; set; }
    }

    /// <summary>
    /// save() in MainActivity reads cloudname, clientid, mobile and companycode from this table by
    /// name, and any row found there sends a returning user straight to login. companyname is not
    /// part of that query.
    /// </summary>
    class TABLELOGIN
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public string mobile { get; set; }
        [MaxLength(30)]
        public string cloudname { get; set; }
        [MaxLength(30)]
        public string clientid { get; set; }
        [MaxLength(15)]
        public string companycode { get; set; }
        [MaxLength(15)]
        public string companyname { get; set; }
    }

    /// <summary>
    /// Every column except the key is text, including GroupID, EmpID and KOTVchTypeID.
    /// </summary>
    class TABLEUSER
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public string UserName { get; set; }
        [MaxLength(30)]
        public string pwd { get; set; }
        [MaxLength(30)]
        public string GroupID { get; set; }
        [MaxLength(30)]
        public string EmpID { get; set; }
        [MaxLength(30)]
        public string KOTVchTypeID { get; set; }
        [MaxLength(30)]
        public string KOTPrefix { get; set; }
    }

    class TABLEORDERNO
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        /// <summary>
        /// MaxOrderNo and VoucherTypeID are integers, unlike the text IDs in TABLEUSER.
        /// </summary>
        [MaxLength(15)]
        public int MaxOrderNo { get; set; }
        [MaxLength(15)]
        public int VoucherTypeID { get; set; }
    }

    /// <summary>
    /// Voucher types of the company; SubWindowCategoryIDs limits the categories a KOT voucher lists.
    /// </summary>
    class TABLEVOUCHER
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public int VchID { get; set; }
        [MaxLength(30)]
        public string VchType { get; set; }
        [MaxLength(30)]
        public string numberingcode { get; set; }
        /// <summary>
        /// This is the only column in the file declared with a length of 100, as a list of IDs can
        /// run longer than a single value.
        /// </summary>
        [MaxLength(100)]
        public string SubWindowCategoryIDs { get; set; }
    }

    /// <summary>
    /// The device's registration record, as sent to DCSONLINE.
    /// </summary>
    class TABLEIMEI
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(30)]
        public string clientid { get; set; }
        /// <summary>
        /// online() in MainActivity fills this column with the mobile field's text.
        /// </summary>
        [MaxLength(30)]
        public string imei { get; set; }
        /// <summary>
        /// Written in the dd-MMM-yyyy HH:mm:ss form, so sorting it as text orders by day of month
        /// first, not by time.
        /// </summary>
        [MaxLength(30)]
        public string date { get; set; }
        [MaxLength(15)]
        public string mobile { get; set; }
        [MaxLength(30)]
        public string company { get; set; }
        /// <summary>
        /// online() writes "insert" here.
        /// </summary>
        [MaxLength(15)]
        public string status { get; set; }
    }

    /// <summary>
    /// Items downloaded for the company; cid is the item's CategoryID.
    /// </summary>
    class TABLEITEM
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public int ItemID { get; set; }
        [MaxLength(30)]
        public string ItemName { get; set; }
        [MaxLength(30)]
        public string ItemCode { get; set; }
        /// <summary>
        /// An item's category is matched through cid against TABLECATEGORY.CategoryID.
        /// </summary>
        [MaxLength(15)]
        public int cid { get; set; }
        [MaxLength(15)]
        public decimal Srate { get; set; }
    }

    class TABLECATEGORY
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public int CategoryID { get; set; }
        [MaxLength(30)]
        public string Category { get; set; }
    }

    /// <summary>
    /// Tables of the restaurant, each with its price list and cost centre.
    /// </summary>
    class TABLETABLE
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        /// <summary>
        /// TableId is the downloaded table number and is distinct from the local key id.
        /// </summary>
        [MaxLength(15)]
        public int TableId { get; set; }
        [MaxLength(30)]
        public string TableName { get; set; }
        [MaxLength(15)]
        public int PriceListID { get; set; }
        [MaxLength(15)]
        public int ccid { get; set; }
    }

    class TABLEWAITER
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public int EmpID { get; set; }
        [MaxLength(30)]
        public string Name { get; set; }
    }

    /// <summary>
    /// The last company chosen on the registration screen.
    /// </summary>
    class TABLEMEMLAST
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        /// <summary>
        /// Holds the spinner text passed to creatlastcompanytable.
        /// </summary>
        [MaxLength(30)]
        public string company { get; set; }
    }

    class TABLESPLINSTRUCTION
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        /// <summary>
        /// Both id and ID exist as properties. SQLite column names ignore case, so the key's
        /// Column("_Id") mapping is what keeps the two from naming the same column.
        /// </summary>
        [MaxLength(15)]
        public int ID { get; set; }
        [MaxLength(30)]
        public string SplInstruction { get; set; }
    }

    /// <summary>
    /// Item rates of each price list; PriceListID is the cloud's PLID.
    /// </summary>
    class TABLEPRICELIST
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public int PriceListID { get; set; }
        [MaxLength(30)]
        public string PriceList { get; set; }
        /// <summary>
        /// A decimal, stored as float, like the other amounts in this file.
        /// </summary>
        [MaxLength(15)]
        public decimal PLSrate { get; set; }
        [MaxLength(15)]
        public int ItemID { get; set; }
    }

}
