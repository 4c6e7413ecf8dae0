using System;
using System.Collections.Generic;
using System.Linq;
using eDocument.Api.Common;
using eDocument.Controls;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.DOM;
using eDocument.Model;

namespace eDocument.Api.Core.Handlers.Vault.WorkflowHandling
{
    /// <summary>
    /// Which end user may see a workflow case, and at which endpoint: one whose id is the value of the endpoint's role
    /// field, anyone at an endpoint of type "everyone", or one the instance has a task for.
    /// </summary>
    public class GetModelHandler : IApiService
    {
        private readonly IDbFactory _dbFactory;

        public GetModelHandler(IDbFactory dbFactory)
        {
            _dbFactory = dbFactory;
        }

        /// <summary>
        /// The endpoint of the subscription's workflow where the user takes part by its role field or type, the endpoint
        /// the case is at first; null when there is none, or the form is no workflow form.
        /// </summary>
        public static FlowEndpoint GetEndpointForUser(string userIdHashed, eDocument.Model.Case @case, CoreModel model, Subscription subscription, IDbFactory dbFactory)
        {
            if (@case == null || subscription?.FlowProcessId == null || string.IsNullOrEmpty(userIdHashed)) return null;
            using (EdocContext db = dbFactory.CreateDbContext())
            {
                Guid? current = db.FlowStatuses.Where(s => s.Id == @case.FlowStatusId).Select(s => (Guid?)s.ParentEndpointId).FirstOrDefault();
                List<FlowEndpoint> endpoints = db.FlowEndpoints.Where(e => e.FlowProcessId == subscription.FlowProcessId).ToList();
                return endpoints.OrderByDescending(e => e.Id == current)
                    .FirstOrDefault(e => TakesPart(e, model.GetValue(e.RoleFieldId ?? string.Empty), userIdHashed));
            }
        }

        /// <summary>True when the user takes part in the case at the endpoint (by its role field in the form, or its type), or has a task on it.</summary>
        public bool AuthorizeUsingRoleFieldOrTypeOrTask(eDocument.Model.Case @case, FlowEndpoint endpoint, ApiUser apiUser, eDoc form, CoreModel model)
        {
            if (@case == null || string.IsNullOrEmpty(apiUser?.IdHashed)) return false;
            if (endpoint != null)
            {
                string roleValue = string.IsNullOrEmpty(endpoint.RoleFieldId) ? null : FieldSearcher.FindField(form, model, endpoint.RoleFieldId, null)?.Value;
                if (TakesPart(endpoint, roleValue, apiUser.IdHashed)) return true;
            }
            using (EdocContext db = _dbFactory.CreateDbContext())
                return db.InstanceTasks.Any(t => t.RootInstanceId == @case.InstanceId && t.UserIdHashed == apiUser.IdHashed);
        }

        private static bool TakesPart(FlowEndpoint endpoint, string roleValue, string userIdHashed)
        {
            if (string.Equals(endpoint.Type, FlowEndpoint.TypeEveryone, StringComparison.OrdinalIgnoreCase)) return true;
            return !string.IsNullOrEmpty(endpoint.RoleFieldId) && !string.IsNullOrWhiteSpace(roleValue)
                   && new ApiUser(roleValue.Trim()).IdHashed == userIdHashed;
        }
    }
}
