using System;
using System.Collections.Generic;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models
{
	/// <summary>
	/// One stored guest for display; GuestId is the front guest's id.
	/// </summary>
	public class GuestUIData
	{
		public Guid GuestId { get; set; }
		public string Name { get; set; }
		public string AdditionalData { get; set; }
		public List<GuestServiceUIData> Services { get; set; }
	}
}
