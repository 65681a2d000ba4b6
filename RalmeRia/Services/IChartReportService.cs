/*
 * Contract that builds a PDF from chart streams, honours cancellation, and returns its file path
 * inside a Result.
 */
using CSharpFunctionalExtensions;
using RalmeRia.Dtos;
using System.Threading;
using System.Threading.Tasks;

namespace RalmeRia.Services
{
    public interface IChartReportService
    {
        Task<Result<string>> CreatePdfAndGetFilePath(string fileName, OptiStarChartStreams chartStreams, CancellationToken ct);
    }
}
