using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalbevo.Base.Shared
{
  public static class SharedTools
  {
    /// <summary>
    /// Reads the key/value pairs after the first '?' (the whole text when there is none); values
    /// are URL-decoded and a later key replaces an earlier one.
    /// </summary>
    public static Dictionary<string, string> ParseQueryString(string value)
    {
      var result = new Dictionary<string, string>();
      if (string.IsNullOrEmpty(value))
        return result;

      var start = value.IndexOf('?');
      var query = start < 0 ? value : value.Substring(start + 1);
      foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
      {
        var parts = pair.Split(new[] { '=' }, 2);
        result[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
      }
      return result;
    }

    /// <summary>
    /// The access_token of a fragment such as "access_token=abc&amp;token_type=bearer", or "".
    /// </summary>
    public static string ExtractAccessToken(string fragment)
    {
      return ParseQueryString(fragment).TryGetValue("access_token", out var token) ? token : "";
    }

    /// <summary>
    /// The album name with every character a folder name can't hold replaced by '_'.
    /// </summary>
    public static string GetAlbumDownloadFolderName(string albumname)
    {
      if (string.IsNullOrWhiteSpace(albumname))
        return "";

      var invalid = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|");
      var chars = albumname.Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray();
      return new string(chars).Trim().TrimEnd('.');
    }
  }
}
