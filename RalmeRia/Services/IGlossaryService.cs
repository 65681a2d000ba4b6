/*
 * Contract that supplies glossary entries read from CSV data.
 */
using RalmeRia.Dtos;
using System.Collections.Generic;

namespace RalmeRia.Services
{
    public interface IGlossaryService
    {
        IEnumerable<GlossaryEntry> GetGlossaryEntriesFromCsv();
    }
}
