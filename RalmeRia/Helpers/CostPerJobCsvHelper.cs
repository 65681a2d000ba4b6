/*
 * Builds a semicolon-separated CSV from jobs and hands it to IStorageService, returning that
 * service's string result. Each row holds device name, start, stop, job duration and job powder,
 * then an empty column, then the job's total duration and total powder. A blank row, a totals row
 * and a label row follow the jobs. The singleton resolves IStorageService from SimpleIoc when the
 * type is first used, so registration must happen before Instance is read.
 */
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using RalmeRia.Dtos;
using RalmeRia.Services.Interfaces;

namespace RalmeRia.Helpers
{
    public class CostPerJobCsvHelper
    {
        #region singleton

        public static CostPerJobCsvHelper Instance { get; } = new CostPerJobCsvHelper();

        private readonly IStorageService _storageService;
        private CostPerJobCsvHelper()
        {
            _storageService = SimpleIoc.Default.GetInstance<IStorageService>();
        }

        #endregion

        /// <summary>
        /// Jobs are enumerated once. With no jobs, the file holds only the header, the blank row, a
        /// totals row of zero values and the labels.
        /// </summary>
        public async Task<string> CreateCsvFile(string fileName, IEnumerable<Job> jobs)
        {
            var sb = new StringBuilder();
            sb.AppendLine("OptiStar Nr.;Start;Stop;Job-Duration;Job-Powderflow;;Duration-Total;Powderflow-Total");
            int totalJobTimeSec = 0;
            int totalJobPowder = 0;
            int totalTime = 0;
            int totalPowder = 0;

            foreach (var job in jobs)
            {
                // OptiStarId Start Stop JobDuration JobAmount TotalDuration TotalAmount
                totalJobTimeSec += job.GetJobTime();
                totalJobPowder += job.GetJobPowder();
                // TimeT1 and PowderAmountT1 are truncated to int before being summed and
                // formatted.
                totalTime += (int)job.TimeT1;
                totalPowder += (int)job.PowderAmountT1;
                var optiStarId = job.GattDevice.Name;
                var jobDuration = UnitHelper.SecondsToReadableTimeString(job.GetJobTime());
                var tDuration = UnitHelper.SecondsToReadableTimeString((int)job.TimeT1);
                var jobAmount = UnitHelper.GramToReadableString(job.GetJobPowder());
                var tAmount = UnitHelper.GramToReadableString((int)job.PowderAmountT1);
                var jobCsv = $"{optiStarId};{job.StartTime:dd.MM.yyyy HH:mm:ss.fff};{job.EndTime:dd.MM.yyyy HH:mm:ss.fff};{jobDuration};{jobAmount};;{tDuration};{tAmount}";
                sb.AppendLine(jobCsv);
            }

            sb.AppendLine(";;;;;;");
            // Totals row: its columns line up under Job-Duration, Job-Powderflow, Duration-Total
            // and Powderflow-Total.
            sb.AppendLine($";;;{UnitHelper.SecondsToReadableTimeString(totalJobTimeSec)};{UnitHelper.GramToReadableString(totalJobPowder)};;{UnitHelper.SecondsToReadableTimeString(totalTime)};{UnitHelper.GramToReadableString(totalPowder)}");
            // Labels placed under the totals row rather than in the header.
            sb.AppendLine(";;;Duration;Total;;Duration;Total");

            var csvContent = sb.ToString();
            // Appends a local ddMMyyyyHHmmss timestamp and .csv to the name, then removes any
            // spaces.
            return await _storageService.WriteStringToFile($"{fileName}_{DateTime.Now:ddMMyyyyHHmmss}.csv".Replace(" ", ""), csvContent);
        }
    }
}
