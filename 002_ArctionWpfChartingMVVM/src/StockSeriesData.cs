using System;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Stock series data for one day.
    /// </summary>
    [Serializable]
    [Description("Stock series data for one day.")]
    public struct StockSeriesData {
    #region Fields
		/// <summary>
		/// X value, date as seconds
		/// </summary>
		[Description("X value, date as seconds")]
		public DateTime Date;
		/// <summary>
		/// Open.
		/// </summary>
		[Description("Open.")]
		public double Open;
		/// <summary>
		/// Close.
		/// </summary>
		[Description("Close.")]
		public double Close;
		/// <summary>
		/// High.
		/// </summary>
		[Description("High.")]
		public double High;
		/// <summary>
		/// Low.
		/// </summary>
		[Description("Low.")]
		public double Low;
		/// <summary>
		/// Transaction.
		/// </summary>
		[Description("Transaction.")]
		public double Transaction;
		/// <summary>
		/// Volume.
		/// </summary>
		[Description("Volume.")]
		public UInt64 Volume;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public Object Tag;
    #endregion

    #region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="date">Trading date.</param>
		/// <param name="open">Opening price on the given day.</param>
		/// <param name="close">Closing price on the given day.</param>
		/// <param name="high">Maximum price on the given day.</param>
		/// <param name="low">Minimum price on the given day.</param>
		/// <param name="volume">Volume on the given day.</param>
		/// <param name="transaction">Money value of transactions on the given day.</param>
        public StockSeriesData(DateTime date, double open, double close, double high, double low, UInt64 volume, double transaction) {
			this.Date = date;
			this.Open = open;
			this.Close = close;
			this.High = high;
			this.Low = low;
			this.Transaction = transaction;
			this.Volume = volume;
			this.Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="date">Trading date.</param>
		/// <param name="open">Opening price on the given day.</param>
		/// <param name="close">Closing price on the given day.</param>
		/// <param name="high">Maximum price on the given day.</param>
		/// <param name="low">Minimum price on the given day.</param>
		/// <param name="volume">Volume on the given day.</param>
		/// <param name="transaction">Money value of transactions on the given day.</param>
        /// <param name="tag">Tag.</param>
        public StockSeriesData(DateTime date, double open, double close, double high, double low, UInt64 volume, double transaction, Object tag) {
			this.Date = date;
			this.Open = open;
			this.Close = close;
			this.High = high;
			this.Low = low;
			this.Transaction = transaction;
			this.Volume = volume;
			this.Tag = tag;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="dateYear">Year of the date (4 digit year).</param>
        /// <param name="dateMonth">Month of the date.</param>
        /// <param name="dateDay">Day of the date.</param>
        /// <param name="open">Opening price on the given day.</param>
        /// <param name="close">Closing price on the given day.</param>
        /// <param name="high">Maximum price on the given day.</param>
        /// <param name="low">Minimum price on the given day.</param>
        /// <param name="volume">Volume on the given day.</param>
        /// <param name="transaction">Money value of transactions on the given day.</param>
        public StockSeriesData(int dateYear, int dateMonth, int dateDay, double open, double close, double high, double low, UInt64 volume, double transaction)
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for an invalid date, for
            // example month 13 or February 30.
            this.Date = new DateTime(dateYear, dateMonth, dateDay);
            this.Open = open;
            this.Close = close;
            this.High = high;
            this.Low = low;
            this.Transaction = transaction;
            this.Volume = volume;
            this.Tag = null;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dateYear">Year of the date (4 digit year).</param>
        /// <param name="dateMonth">Month of the date.</param>
        /// <param name="dateDay">Day of the date.</param>
		/// <param name="open">Opening price on the given day.</param>
		/// <param name="close">Closing price on the given day.</param>
		/// <param name="high">Maximum price on the given day.</param>
		/// <param name="low">Minimum price on the given day.</param>
		/// <param name="volume">Volume on the given day.</param>
		/// <param name="transaction">Money value of transactions on the given day.</param>
        /// <param name="tag">Tag.</param>
        public StockSeriesData(int dateYear, int dateMonth, int dateDay, double open, double close, double high, double low, UInt64 volume, double transaction, Object tag)
        {
            // Same validation as the overload without a tag: an invalid year, month or day throws.
            this.Date = new DateTime(dateYear, dateMonth, dateDay);
            this.Open = open;
            this.Close = close;
            this.High = high;
            this.Low = low;
            this.Transaction = transaction;
            this.Volume = volume;
            this.Tag = tag;
        }
    #endregion

    #region Methods
        /// <summary>
        /// Equality compares only the date part of Date, so two records on the same day with
        /// different times are equal when every other field matches.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (!(obj is StockSeriesData))
                return false;
            StockSeriesData vs = (StockSeriesData)obj;
            // Tag is compared by reference, and doubles with ==, so a NaN price makes a record
            // unequal even to itself.
            return (vs.Close == this.Close &&
                vs.Date.Day == this.Date.Day && vs.Date.Month == this.Date.Month && vs.Date.Year == this.Date.Year &&
                vs.High == this.High &&
                vs.Low == this.Low &&
                vs.Open == this.Open &&
                vs.Tag == this.Tag &&
                vs.Transaction == this.Transaction &&
                vs.Volume == this.Volume);
        }

        /// <summary>
        /// Returns an empty string for every record.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    #endregion

    }
}
