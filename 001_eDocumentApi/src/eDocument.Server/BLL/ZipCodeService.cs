using System;
using eDocument.Api.Common;

namespace eDocument.Server.BLL
{
    public class ZipCodeService : IApiService
    {
        public void UpdateZipCodes()
        {
            throw new NotImplementedException();
        }
    }
}
