/*
 * A stored service for a guest, with front ids, a name, an optional cost, a stopped flag and the
 * time periods it builds up.
 */
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities
{
	internal class Service : BaseEntity<int>
	{
		public Guid FrontServiceId { get; set; }
		public string Name { get; set; }
		public decimal? Cost { get; set; }
		public Guid TeminalId { get; set; }
		public Guid OrderItemId { get; set; }
		public Guest Guest { get; set; }
		public bool IsStopped { get; set; }
		public List<Period> Periods { get; set; }
	}
}
