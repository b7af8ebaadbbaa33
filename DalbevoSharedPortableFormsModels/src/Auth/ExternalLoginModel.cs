/*
 * Describes one external sign-in option: its display name, URLs, a state string and its provider
 * type.
 */
namespace Dalbevo.SharedPortable.Forms.Models.Auth
{
	public class ExternalLoginModel
	{
		public string Name { get; set; }

		public string Url { get; set; }

		public string SchemeUrl { get; set; }

		public string State { get; set; }

		public ExternalLoginModel.AuthenticationProviderType ProviderType { get; set; }

		/// <summary>
		/// Values are numbered from 0 in declaration order, so reordering them changes any stored
		/// numeric value.
		/// </summary>
		public enum AuthenticationProviderType
		{
			Microsoft,
			GooglePlus,
			Twitter,
			Facebook,
			OpenIdConnect
		}

	}
}
