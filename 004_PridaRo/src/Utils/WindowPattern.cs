namespace PridaRo.Utils {
    internal static class WindowPattern {

        /// <summary>
        /// Resolves the detected Windows user-profile restore path, when one applies.
        /// </summary>
        /// <param name="prefs">Preference store the host already has instantiated.</param>
        /// <returns>Always <c>null</c>: no restore path is resolved.</returns>
        public static string GetPath(PrefUtilsIni prefs) {
            return null;
        }
    }
}
