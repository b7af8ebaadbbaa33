/*
 * Holds job constants: string keys and values for job properties, the kinds of job that exist, and
 * the states a job result moves through.
 */
using Newtonsoft.Json;

namespace Dalbevo.SharedPortable.Forms.Models.Data.Job
{
    public static class JobPropertyValues
    {
        public const string Success = "success";
        public const string Error = "error";
    }
    public static class JobPropertyKeys
    {
        public const string ErrorMessage = "errormessage";
        public const string TokenValidation = "tokenvalidation";
        public const string ZipFilename = "zipfilelocation";
    }

    public enum JobTypeEnum
    {
        Zip = 0,
        MyCloudExport = 1
    }

    /// <summary>
    /// Explicit numbers keep each state's value fixed even if members are reordered.
    /// </summary>
    public enum JobResultState
    {
        Queued = 0,
        Running = 1,
        Aborted = 2,
        FinishedSuccessfully = 3,
        FinishedUnsuccessfully = 4
    }
}
