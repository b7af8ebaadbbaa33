/*
 * Names a storage provider by key and display name, along with its user login URL.
 */
namespace Dalbevo.SharedPortable.Forms.Models.Data
{
	public class StorageProviderModel
	{
		public string Key { get; set; }

		public string UserLoginUrl { get; set; }

		public string Name{ get; set; }
	}
}
