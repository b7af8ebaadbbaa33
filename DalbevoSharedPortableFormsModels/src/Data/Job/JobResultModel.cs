/*
 * Reports a job's state, type and id, plus string key/value properties. JobTypeProperties is not
 * created here, so it stays null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalbevo.SharedPortable.Forms.Models.Data.Job
{
	[DataContract]
	public class JobResultModel
	{
		[DataMember]
		public JobResultState JobResultState { get; set; }

		[DataMember]
		public JobTypeEnum JobType { get; set; }

		[DataMember]
		public string JobId { get; set; }

		[DataMember]
		public IDictionary<string, string> JobTypeProperties { get; set; }
	}
}
