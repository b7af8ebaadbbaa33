/*
 * Holds one statistics record as a data contract: an init date, seventeen long counters named A1
 * to A12, B1 to B4 and C1, and a question key with its answer. All members are plain
 * auto-properties, so the counters start at 0 and the strings at null until set or deserialized.
 * Nothing here sums or checks them.
 */
using System;
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	[DataContract]
	public class StatisticsRecordModel
	{
		[DataMember]
		public DateTime InitDate
		{
			get;
			set;
		}

		[DataMember]
		public long A1
		{
			get;
			set;
		}

		[DataMember]
		public long A2
		{
			get;
			set;
		}

		[DataMember]
		public long A3
		{
			get;
			set;
		}

		[DataMember]
		public long A4
		{
			get;
			set;
		}

		[DataMember]
		public long A5
		{
			get;
			set;
		}

		[DataMember]
		public long A6
		{
			get;
			set;
		}

		[DataMember]
		public long A7
		{
			get;
			set;
		}

		[DataMember]
		public long A8
		{
			get;
			set;
		}

		[DataMember]
		public long A9
		{
			get;
			set;
		}

		[DataMember]
		public long A10
		{
			get;
			set;
		}

		[DataMember]
		public long A11
		{
			get;
			set;
		}

		[DataMember]
		public long A12
		{
			get;
			set;
		}

		[DataMember]
		public long B1
		{
			get;
			set;
		}

		[DataMember]
		public long B2
		{
			get;
			set;
		}

		[DataMember]
		public long B3
		{
			get;
			set;
		}

		[DataMember]
		public long B4
		{
			get;
			set;
		}

		[DataMember]
		public long C1
		{
			get;
			set;
		}

		[DataMember]
		public string QuestionKey
		{
			get;
			set;
		}

		[DataMember]
		public string Answer
		{
			get;
			set;
		}
	}
}
