using System;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models
{
	/// <summary>
	/// A product that can be added to a guest as a time service.
	/// </summary>
	public class ServiceItemUIData
	{
		public ServiceItemUIData(string name, decimal price, Guid id)
		{
			Name = name;
			Price = price;
			FrontProductId = id;
		}

		public string Name { get; }
		public decimal Price { get; }
		public Guid FrontProductId { get; }
	}
}
