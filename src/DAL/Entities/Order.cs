/*
 * A stored order that links a front order id and a date to its guests.
 */
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities
{
	internal class Order : BaseEntity<int>
	{
		public Guid FrontOrderId { get; set; }
		public DateTime Date { get; set; }
		public List<Guest> Guests { get; set; }
	}
}
