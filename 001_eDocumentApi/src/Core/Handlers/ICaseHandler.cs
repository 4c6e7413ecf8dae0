using System;
using eDocument.Model;

namespace eDocument.Api.Core.Handlers
{
    /// <summary>A case as an admin user sees it: its status and endpoint, and what the user may do with it.</summary>
    public interface ICaseHandler
    {
        /// <summary>The case with its status and what the admin user may do; an ApiException (404) when there is no such case.</summary>
        CaseHelper GetCaseHelper(Guid caseId, Guid adminUserId);

        bool HasWritePermission(CasePermissions permissions);
    }

    public class CaseHelper
    {
        public eDocument.Model.Case Case { get; set; }
        public eDocument.Model.Instance Instance { get; set; }

        /// <summary>The status the case is in; a status without a lock when the case has none.</summary>
        public FlowStatus Status { get; set; }

        /// <summary>The endpoint of the status, or null.</summary>
        public FlowEndpoint Endpoint { get; set; }

        /// <summary>
        /// Read when the user handles some endpoint of the case's workflow, with the permissions the user has at the
        /// endpoint the case is at.
        /// </summary>
        public CasePermissions Permissions { get; set; }
    }
}
