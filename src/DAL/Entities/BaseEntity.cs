/*
 * Gives every derived entity an Id primary key of generic type TKey.
 */
using System.ComponentModel.DataAnnotations;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities
{
	internal class BaseEntity<TKey>
	{
		[Key]
		public TKey Id { get; set; }
	}
}
