using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SQLite;
using Java.IO;


namespace EVSAVEL
{
    /// <summary>
    /// Local order header, mapped by SQLite-net. The key column is stored as _Id.
    /// </summary>
    class TABLEORDER
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public string InvNo { get; set; }
        /// <summary>
        /// SQLite-net applies MaxLength to string columns, so on int and decimal properties like
        /// this one it has no effect.
        /// </summary>
        [MaxLength(15)]
        public int AutoNum { get; set; }
        [MaxLength(30)]
        public string InvDate { get; set; }
        [MaxLength(15)]
        public int VchType { get; set; }
        [MaxLength(30)]
        public int TableID { get; set; }
        /// <summary>
        /// SQLite-net stores decimal as a REAL column, so amounts lose exact decimal precision.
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
    /// <summary>
    /// Order line table. InvID and InvNo link each line to its TABLEORDER header.
    /// </summary>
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
    /// Staging table for the order being entered. Every value is stored as text, so callers must
    /// convert rate, qty and the ids.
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
    /// Holds the registration: cloud, client and company. save() reads this table at startup to
    /// decide whether registration can be skipped.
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
    /// Users downloaded for the selected company, including each user's KOT voucher type and number
    /// prefix.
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

    /// <summary>
    /// Highest order number for each voucher type, used to number new KOTs.
    /// </summary>
    class TABLEORDERNO
    {
        [PrimaryKey, AutoIncrement, Column("_Id")]
        public int id { get; set; }
        [MaxLength(15)]
        public int MaxOrderNo { get; set; }
        [MaxLength(15)]
        public int VoucherTypeID { get; set; }
    }

}
