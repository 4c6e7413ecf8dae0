/*
 * Declares a service class whose only member is an empty parameterless constructor.
 */
using System.Data.SqlClient;

using Trace.Common.Media;
using Trace.Common.Transactions;

using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Lib.Api.Import
{
    public class ImportService
    {
        public ImportService()
        {
        }
    }
}
