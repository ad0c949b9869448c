/*
 * A stored guest, with a name, extra data, the front guest id, its Order and its services.
 */
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities
{
	internal class Guest : BaseEntity<int>
	{
		public string Name { get; set; }
		public string AdditionalData { get; set; }
		public Guid FrontGuestId { get; set; }
		public Order Order { get; set; }
		public List<Service> Services { get; set; }
	}
}
