/*
 * Lazily reads the glossary CSV embedded in this assembly and yields one GlossaryEntry per
 * well-formed line; nothing is read until the caller enumerates the sequence.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalmeRia.Dtos;

namespace RalmeRia.Services.Impl
{
    /// <summary>
    /// Reads the glossary shipped as the embedded resource Glossary.csv: a header line, then one
    /// entry per line as Key;German;English.
    /// </summary>
    public class GlossaryService : IGlossaryService
    {
        public IEnumerable<GlossaryEntry> GetGlossaryEntriesFromCsv()
        {
            var assembly = typeof(GlossaryService).GetTypeInfo().Assembly;
            // Manifest resource names carry a namespace and folder prefix, so only the suffix is
            // matched; when no resource matches, the sequence is empty.
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".Glossary.csv"));
            if (resourceName == null)
            {
                yield break;
            }

            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                // Discards the header line.
                reader.ReadLine();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var columns = line.Split(';');
                    // Lines without exactly three fields are skipped silently, such as blank lines
                    // or values that contain a semicolon.
                    if (columns.Length == 3)
                    {
                        yield return new GlossaryEntry(columns[0], columns[1], columns[2]);
                    }
                }
            }
        }
    }
}
