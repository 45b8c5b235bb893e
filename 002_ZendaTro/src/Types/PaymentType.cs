/*
 * Payment methods with fixed integer codes; Undefined (0) is the default value, and each other
 * member's number is set explicitly.
 */
namespace Types
{
    public enum PaymentType
    {
        Undefined = 0,
        Nakit = 1,
        KrediKarti = 2,
        SanalPos = 3,
        Cari = 4,
        EftHavale = 5,
        Sodexho = 6,
        Multinet = 7,
        YemekCeki = 8,
        Indirim = 9,
        AsagiYuvarla = 10,
        YukariYuvarla = 11,
        YemekSepeti = 12,
        YemekSepetiCuzdan = 13,
        GetirYemekOnlineOdeme = 14,
        SodexoCek = 15,
        TicketKart = 16,
        SetCard = 17,
        Metropol = 18,
        Paye = 19,
        AvantageCard = 20,
        Maxima = 21,
        Smarticet = 22,
        Passcard = 23,
        BistraCard = 24,
        WinWinYemekCeki = 25,
        SetYemekCeki = 26,
        CepBankAlisveris = 27,
        Cek = 28,
        WinWinPos = 29,
        EnparacomEncard = 30,
        TebKrediKartı = 31,
        Fastpay = 32,
        Yemekmatik = 33,
        CIOCard = 34,
        MaximumMobilOdeme = 35,
        /// <summary>
        /// Breaks the consecutive run 1–35, so the values are not a dense range; a member added
        /// after it with no value would become 1041.
        /// </summary>
        TrendyolOnline = 1040,
    }
}
