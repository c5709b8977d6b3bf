/*
 * Reads an embedded resource as text and prefers a variant named for the current culture over the
 * neutral file. The neutral culture comes from the assembly's NeutralResourcesLanguage attribute;
 * when the current culture matches it, only the base name is tried.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace obbeRa.Helpers
{
	public class ResourceHelper
	{
		public ResourceHelper()
		{
		}

		/// <summary>
		/// For base "Receipt.html" under fr-CA, it tries "Receipt-fr-CA.html", then
		/// "Receipt-fr.html", then "Receipt.html", and throws MissingManifestResourceException if
		/// none of them exists. Names must match manifest resource names exactly.
		/// </summary>
		public string LoadTemplateFromEmbeddedResource(string baseResourceFileName)
		{
			// This is null when the attribute is absent; the culture check then never matches, so
			// the full fallback chain always runs.
			string culture = GetType().Assembly.GetCustomAttribute<NeutralResourcesLanguageAttribute>()?.CultureName;
			string template = null;
			string postfixedResourceFileName;
			string baseFilenameWithoutExtension = Path.GetFileNameWithoutExtension(baseResourceFileName);
			string baseFileExtension = Path.GetExtension(baseResourceFileName).TrimStart('.');
			Stream manifestResourceStream;

			if (CultureInfo.CurrentCulture.Name.Equals(culture, StringComparison.OrdinalIgnoreCase))
			{
				manifestResourceStream = GetType().Assembly.GetManifestResourceStream(baseResourceFileName);
				if (manifestResourceStream == null)
					throw new MissingManifestResourceException($"Could not load file {baseResourceFileName}");
			}
			else
			{
				//Search first the most specific
				postfixedResourceFileName = $"{baseFilenameWithoutExtension}-{CultureInfo.CurrentCulture.Name}.{baseFileExtension}";
				manifestResourceStream = GetType().Assembly.GetManifestResourceStream(postfixedResourceFileName);

				//Search for "twoLetterKey"
				if (manifestResourceStream == null)
				{
					postfixedResourceFileName = $"{baseFilenameWithoutExtension}-{CultureInfo.CurrentCulture.TwoLetterISOLanguageName}.{baseFileExtension}";
					manifestResourceStream = GetType().Assembly.GetManifestResourceStream(postfixedResourceFileName);

					//Fallback case to the neutral file
					if (manifestResourceStream == null)
					{
						postfixedResourceFileName = baseResourceFileName;
						manifestResourceStream = GetType().Assembly.GetManifestResourceStream(baseResourceFileName);
						
						if (manifestResourceStream == null)
							throw new MissingManifestResourceException($"Could not load file {postfixedResourceFileName}");
					}
				}
			}

			// Disposing the reader also closes the resource stream.
			using (StreamReader sr = new StreamReader(manifestResourceStream))
				template = sr.ReadToEnd();

			return template;
		}
	}
}
