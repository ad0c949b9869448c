/*
 * One timed span of a Service, where a null End leaves the span open.
 */
using System;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities
{
	internal class Period : BaseEntity<int>
	{
		public DateTime Begin { get; set; }
		public DateTime? End { get; set; }
		public Service Service { get; set; }
	}
}
