/*
 * Holds the enums used to set up a cash register: which provider, how it connects, and the payment
 * and currency kinds, each member carrying a Display name.
 */
using System.ComponentModel.DataAnnotations;

namespace ZendaTro.CashRegister
{
	public class Types
	{
		public Types()
		{

		}
		public enum CashRegisterProvider
		{
			/// <summary>
			/// Undefined is the zero default of an unset provider and has no entry in the factory's
			/// table, so the factory rejects it.
			/// </summary>
			[Display(Name = "Undefined")]
			Undefined = 0,
			[Display(Name = "HuginT300_TCIP")]
			HuginT300_TCIP = 1,
		}
		public enum ConnectionType
		{
			TCP = 1,
			Serial = 2
		}
		public enum HuginPaymentTypes
		{
			/// <summary>
			/// Undefined sits at -1, leaving 0 for Nakit; the currency enum below repeats these
			/// values exactly.
			/// </summary>
			[Display(Name = "Bilinmiyor")]
			Undefined = -1,
			[Display(Name = "Nakit")]
			Nakit = 0,
			[Display(Name = "KrediKarti")]
			KrediKarti = 1,
			[Display(Name = "Cek")]
			Cek = 2,
			[Display(Name = "Doviz")]
			Doviz = 3,
			[Display(Name = "YemekKarti")]
			YemekKarti = 4
		}
		public enum HuginCurrencyTypes
		{
			[Display(Name = "Bilinmiyor")]
			Undefined = -1,
			[Display(Name = "Nakit")]
			Nakit = 0,
			[Display(Name = "KrediKarti")]
			KrediKarti = 1,
			[Display(Name = "Cek")]
			Cek = 2,
			[Display(Name = "Doviz")]
			Doviz = 3,
			[Display(Name = "YemekKarti")]
			YemekKarti = 4
		}
	}
}
