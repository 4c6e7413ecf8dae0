using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Model;

namespace eDocument.Server.BLL
{
    /// <summary>
    /// Keeps the postal codes of the database equal to the postal code register: one code a line, tab separated
    /// (code, place, municipality number, municipality name, category), in Latin-1.
    /// </summary>
    public class ZipCodeService : IApiService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ZipCodeService));
        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;

        public ZipCodeService(IDbFactory dbFactory, IConfigurationSettings configurationSettings)
        {
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
        }

        public void UpdateZipCodes()
        {
            string url = _configurationSettings.ZipCodeRegisterUrl;
            if (string.IsNullOrWhiteSpace(url))
            {
                Log.Debug("No postal code register is set; postal codes not updated.");
                return;
            }

            Dictionary<string, ZipCode> register = ReadRegister(url);
            using EdocContext db = _dbFactory.CreateDbContext();
            int removed = 0;
            foreach (ZipCode stored in db.ZipCodes.ToList())
            {
                if (!register.TryGetValue(stored.Code, out ZipCode current))
                {
                    db.ZipCodes.Remove(stored);
                    removed++;
                    continue;
                }
                stored.Place = current.Place;
                stored.MunicipalityNumber = current.MunicipalityNumber;
                stored.MunicipalityName = current.MunicipalityName;
                stored.Category = current.Category;
                register.Remove(stored.Code);
            }
            db.ZipCodes.AddRange(register.Values);
            db.SaveChanges();
            Log.Info($"Postal codes updated: {register.Count} added, {removed} removed.");
        }

        private static Dictionary<string, ZipCode> ReadRegister(string url)
        {
            byte[] data;
            using (var client = new HttpClient())
                data = client.GetByteArrayAsync(url).Result;

            var codes = new Dictionary<string, ZipCode>();
            foreach (string line in Encoding.GetEncoding("ISO-8859-1").GetString(data).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] columns = line.Split('\t');
                if (columns.Length < 5 || columns[0].Length != 4 || !columns[0].All(char.IsDigit))
                    continue;
                codes[columns[0]] = new ZipCode { Code = columns[0], Place = columns[1], MunicipalityNumber = columns[2], MunicipalityName = columns[3], Category = columns[4] };
            }
            // An empty answer would remove every postal code.
            if (codes.Count == 0)
                throw new InvalidDataException($"The postal code register at {url} holds no postal codes.");
            return codes;
        }
    }
}
