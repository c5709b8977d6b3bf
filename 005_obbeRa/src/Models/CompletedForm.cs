/*
 * Record of a completed mobile form: its form and detail ids, the form itself, its completion time
 * and its completion sequence.
 */
using solneRen.MobileForms.Models;
using obbeRa.Models.DataModel;
using System;
using MobileForm = solneRen.MobileForms.Models.MobileForm;

namespace obbeRa.Models
{
	public class CompletedForm
	{
		public Guid FormRefId { get; set; }
		public Guid DetailRefid { get; set; }
		public MobileForm Form { get; set; }
		public DateTimeOffset CompletedOn { get; set; }
		public MobileFormCompletionSequence Sequence { get; set; }
	}
}
