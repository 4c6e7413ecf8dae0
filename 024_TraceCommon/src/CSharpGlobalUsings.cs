global using System;
global using System.Collections.Generic;
global using System.Data;
global using System.Linq;
global using System.Net;
global using System.Runtime.CompilerServices;
global using System.Text;
global using System.Threading;
global using System.Threading.Tasks;
global using System.Xml;
global using System.Xml.Serialization;

global using Trace.Common.Clients;
global using Trace.Common.CustomFields;
global using Trace.Common.Configuration;
global using Trace.Common.Indexing;
global using Trace.Common.Media;
global using Trace.Common.OrderRequests;
global using Trace.Common.Patients;
global using Trace.Common.Patients.Models;
global using Trace.Common.Queues;
global using Trace.Common.Queues.Messages;
global using Trace.Common.Queues.Providers;
global using Trace.Common.Transactions;
global using Trace.Common.Transactions.Faxes;
global using Trace.Common.Transactions.Faxes.Notes;
global using Trace.Common.Transactions.Archiving;
global using Trace.Common.Transactions.Queues.Models.Transaction;

global using LandaRen.Core;
global using LandaRen.Core.Security;

global using Newtonsoft.Json;
