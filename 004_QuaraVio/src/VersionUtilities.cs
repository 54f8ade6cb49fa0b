using UnityEngine;
using QuaraVio.Core;
using System.Collections.Generic;

public class VersionUtilities {
    private static string[] splitCharacters = new string[] {"."};

	public static bool IsLowerVersion (string version, string currentVersion)
	{
		bool logLowerVersion = false;

		if (!string.IsNullOrEmpty (version)) {
			
			string[] split 		= version.Split (splitCharacters, System.StringSplitOptions.RemoveEmptyEntries);

			string[] bundle 	= currentVersion.Split (splitCharacters, System.StringSplitOptions.RemoveEmptyEntries);

			if (split.Length == bundle.Length && split.Length == 4) {
				List<int> splitVersion = new List<int> ();
				
				List<int> bundleVersion = new List<int> ();

				int ver = 0;

				for (int i = 0; i < split.Length; i++) {
					if (int.TryParse (split [i], out  ver)) {
						splitVersion.Add (ver);
					}
				}

				for (int i = 0; i < bundle.Length; i++) {
					if (int.TryParse (bundle [i], out  ver)) {
						bundleVersion.Add (ver);
					}
				}

				for (int i = 0; i < splitVersion.Count && !logLowerVersion; i++) {
					logLowerVersion = (bundleVersion [i] < splitVersion [i]);

					if (bundleVersion [i] > splitVersion [i])
						break;
				}

			}

		}

		return logLowerVersion;
	}
}
