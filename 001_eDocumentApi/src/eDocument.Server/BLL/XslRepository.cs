using System;
using System.Linq;
using System.Net;
using System.Xml;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Model;

namespace eDocument.Server.BLL
{
    /// <summary>The XSL files the Vapour actions transform a delivery's XML with.</summary>
    public class XslRepository : IApiService
    {
        private readonly IDbFactory _dbFactory;

        public XslRepository(IDbFactory dbFactory)
        {
            _dbFactory = dbFactory;
        }

        /// <summary>The XSL file; 404 when there is none.</summary>
        public XmlDocument GetXslFileAsXmlDocument(Guid xslId)
        {
            string content;
            using (EdocContext db = _dbFactory.CreateDbContext())
                content = db.XslFiles.Where(x => x.Id == xslId).Select(x => x.Content).FirstOrDefault();
            if (content == null) throw new ApiException(HttpStatusCode.NotFound, $"Fant ikke XSL-filen {xslId}.");
            var document = new XmlDocument();
            document.LoadXml(content);
            return document;
        }
    }
}
