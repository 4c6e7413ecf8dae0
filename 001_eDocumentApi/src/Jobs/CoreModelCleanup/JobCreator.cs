/*
 * Registers DeleteInstancesJob with a Quartz scheduler so it fires at once and then every 24 hours
 * forever, with fixed job and trigger identities.
 */
using System;
using System.Data.Entity;
using Autofac;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Model;
using Quartz;
using Quartz.Impl;

namespace eDocument.Api.Jobs.CoreModelCleanup
{
	public sealed class JobCreator : IApiService
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(JobCreator));


		public void ScheduleJob(IScheduler scheduler)
		{
			int divideByXHours = 24;
			var repeatInterval = TimeSpan.FromHours(divideByXHours);
			ITrigger trigger = TriggerBuilder.Create()
				.WithIdentity("DeleteInstancesJob_trigger")
				.WithSimpleSchedule(x => x.RepeatForever().WithInterval(repeatInterval))
				.Build();

			IJobDetail job = JobBuilder.Create<DeleteInstancesJob>().WithIdentity("DeleteInstancesJob_job")
			.Build();

			// Reusing these identities on a scheduler that already holds them makes Quartz reject
			// the second registration.
			scheduler.ScheduleJob(job, trigger);
		}
	}
}
