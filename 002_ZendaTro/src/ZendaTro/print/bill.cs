/*
 * Prints an order receipt on an ESC/POS printer. print picks a layout from the order's column size
 * (58, 80 or 72 mm). Each layout method builds the whole receipt in one Printer buffer and then
 * sends it with PrintDocument. A receipt has a header chosen by VendorType, an item table with a
 * running total, payment lines with paid and remaining amounts, delivery details for Paket and
 * GelAL orders, a cancel marker, and a footer that is either a thanks line or the check number
 * with an EAN-13 barcode. mm72 repeats the mm80 layout step for step. Any exception inside a
 * layout becomes a Validation entry on the returned ApiResult and is reported through
 * Tools.sendError.
 */
using ESC_POS_USB_NET.Enums;
using ESC_POS_USB_NET.Printer;
using Newtonsoft.Json;
using ZendaTro.Conf;
using ZendaTro.Models;
using ZendaTro.Models.Pos;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using static System.Net.Mime.MediaTypeNames;

namespace ZendaTro.print
{
    /// <summary>
    /// Holds no fields. Every layout call creates its own Printer, so no state is shared between
    /// calls and no setup call is needed before print.
    /// </summary>
    public class bill
    {
        /// <summary>
        /// Checks PrinterColumnSizeID with three separate if statements. The values are distinct,
        /// so at most one layout runs. When none matches, the new empty ApiResult is returned and
        /// nothing is printed.
        /// </summary>
        public ApiResult print(Order order)
        {
            ApiResult apiResult = new ApiResult();
            
            if (order.PrinterColumnSizeID==Types.PrinterColumnSizeType.MM58)
            {
                // This trace entry goes to the Windows event log under the given source name. Only
                // the 58 mm path writes to the event log.
                EventLog.WriteEntry("ZalvimexPOS.WindowsService", "mm58 printing");
                apiResult = mm58(order);
            }
            if (order.PrinterColumnSizeID == Types.PrinterColumnSizeType.MM80)
            {
                apiResult = mm80(order);
            }
            if (order.PrinterColumnSizeID == Types.PrinterColumnSizeType.MM72)
            {
                apiResult = mm72(order);
            }
            return apiResult;
        }
        /// <summary>
        /// Builds the narrow receipt with a three-column item table (name, quantity with service
        /// type, amount) and no logo. Unlike the wider layouts, it also prints each item's
        /// sub-items. The returned ApiResult has an empty valid list on success and holds the
        /// exception message on failure.
        /// </summary>
        public ApiResult mm58(Order order)
        {
            ApiResult result = new ApiResult();          
            // The Printer is created before the try block, so an exception from its constructor
            // goes to the caller and is not reported through sendError. IBM860 is the code page
            // handed to the library for encoding the text.
            Printer p = new Printer(order.PrinterDeviceName, "IBM860");            
            try
            {
                EventLog.WriteEntry("ZalvimexPOS.WindowsService", "mm58 printg last func");
                Config.get();
            
                // Resets the printer and empties the buffer before any content is added, so no
                // earlier mode setting or leftover data affects this receipt.
                p.InitializePrint();
                p.Clear();
                p.CondensedMode(PrinterModeState.On);
                p.NewLines(3);
                p.AlignCenter();
                p.DoubleWidth2();

                // Restaurant and HizliSatis receipts are headed by the order Title. Every other
                // vendor type is headed by TableName, which for Paket and GelAL is printed again
                // in the delivery block further down.
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.Append(Tools.EnglishUpperCase(order.Title));
                }
                else
                {
                    p.Append(Tools.EnglishUpperCase(order.TableName));
                }

                // For Restaurant and HizliSatis, the branch name and then the table name wrapped
                // as "- <table> -" follow the title, each with an extra blank line.
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.Append(Tools.EnglishUpperCase(order.BranchName));
                    p.NewLine();
                }
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.Append("- " + Tools.EnglishUpperCase(order.TableName) + " -");
                    p.NewLine();                    
                }
                p.AlignLeft();
                p.NormalWidth();
                // The date pattern is fixed, so the day.month.year order does not depend on the
                // machine's culture. The ADS number after it is the order's CheckNo.
                p.Append( order.DateTime.ToString("dd.MM.yyyy") + " - ADS " + order.CheckNo.ToString());
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.Append(Tools.EnglishUpperCase("GARSON : " + order.UserName));
                }
                p.Append("--------------------------------");

                p.NormalWidth();
                // Widths 12, 8 and 10 give a 30-character row. The negative width left-aligns the
                // name, and the positive widths right-align quantity and amount. The N2 spec has
                // no effect on this header because the argument is a string.
                p.Append(String.Format("{0,-12}{1,8}{2,10:N2}", "URUN ADI", "BIRIM", "TUTAR"));
                p.Append("--------------------------------");
                // Only top-level item amounts are added. Sub-item amounts are printed below but
                // never summed, so TOPLAM is the sum of item.Amount over OrderItems.
                decimal total = 0;
                foreach (var item in order.OrderItems)
                {
                    // The name is cut to 13 characters although its column is 12 wide, so a name
                    // of 13 or more characters widens the row by one. Example: Name "Chicken
                    // Burger Menu", Quantity 2, ServiceTypeName "Paket", Amount 45.5 gives
                    // "Chicken Burge" passed through Tools.EnglishUpperCase, then "2xPak" (same)
                    // right-aligned in 8, then "45.50" right-aligned in 10, using the current
                    // culture's separators.
                    p.Append(String.Format("{0,-12}{1,8}{2,10:N2}",
                        Tools.EnglishUpperCase(item.Name.Length>13?item.Name.Substring(0,13):item.Name),item.Quantity.ToString() + "x" + Tools.EnglishUpperCase(item.ServiceTypeName.Length > 3 ? item.ServiceTypeName.Substring(0, 3) : item.ServiceTypeName),
                        (item.Amount)));
                    // The rest of a long name goes on its own line with leading spaces trimmed. In
                    // the example above, "r Menu" follows on the next line. A null Name throws
                    // here and ends in the catch block.
                    if (item.Name.Length>13)
                    {
                        p.Append(Tools.EnglishUpperCase(item.Name.Substring(13, item.Name.Length - 13).TrimStart(' ')));
                    }

                    // Extras, labels and notes each get an indented line marked "+", "*" or "!!!".
                    // Each one is skipped when null or empty.
                    if (!string.IsNullOrEmpty(item.ExtraProduct))
                    {
                        p.Append("  +" + Tools.EnglishUpperCase(item.ExtraProduct));
                    }
                    if (!string.IsNullOrEmpty(item.LabelProduct))
                    {
                        p.Append("  *" + Tools.EnglishUpperCase(item.LabelProduct));
                    }
                    if (!string.IsNullOrEmpty(item.Note))
                    {
                        p.Append("  !!!" + Tools.EnglishUpperCase(item.Note));
                    }
                    // Sub-items use the same row format as their parent. Their overflowing name
                    // part is printed without trimming leading spaces, and their amounts are not
                    // added to total.
                    if (item.OrdersItems != null)
                    {
                        foreach (var subItem in item.OrdersItems)
                        {
                            p.Append(String.Format("{0,-12}{1,8}{2,10:N2}",
                          Tools.EnglishUpperCase(subItem.Name.Length>13?subItem.Name.Substring(0,13):subItem.Name), subItem.Quantity.ToString() + "x" + Tools.EnglishUpperCase(
                              subItem.ServiceTypeName.Length>3?subItem.ServiceTypeName.Substring(0,3):subItem.ServiceTypeName),
                          (subItem.Amount)));
                            if (subItem.Name.Length > 13)
                            {
                                p.Append(Tools.EnglishUpperCase(subItem.Name.Substring(13, subItem.Name.Length - 13)));
                            }

                            if (!string.IsNullOrEmpty(subItem.ExtraProduct))
                            {
                                p.Append("  +" + Tools.EnglishUpperCase(subItem.ExtraProduct));
                            }
                            // For sub-items, the emptiness test is applied to the upper-cased
                            // label rather than to the raw LabelProduct field.
                            if (!string.IsNullOrEmpty(Tools.EnglishUpperCase(subItem.LabelProduct)))
                            {
                                p.Append("  *" + Tools.EnglishUpperCase(subItem.LabelProduct));
                            }
                            if (!string.IsNullOrEmpty(subItem.Note))
                            {
                                p.Append("  !!!" + Tools.EnglishUpperCase(subItem.Note));
                            }
                        }
                    }
                    // A separator closes every item block, so an item's extras, notes and
                    // sub-items stay grouped above it.
                    p.Append("--------------------------------");
                    
                    total += item.Amount;

                }
                p.Append("--------------------------------");

                // "TOPLAM" is left-aligned in 14, the colon right-aligned in 2 as " :", and the
                // total right-aligned in 12 with two decimals. For example, a total of 120 prints
                // as "      120.00".
                p.BoldMode(String.Format("{0,-14}{1,2}{2,12:N2}", "TOPLAM", ":", total));
                // One line per payment item with its type name and amount. Cari payments add a
                // line with the customer's name and phone.
                foreach (var item in order.Payment.PaymentItem)
                {
                    p.Append(String.Format("{0,-14}{1,2}{2,12:N2}", Tools.EnglishUpperCase(item.PaymentTypeName), ":", item.Amount));
                   
                    if (item.PaymentTypeID==Types.PaymentType.Cari)
                    {
                        p.Append(Tools.EnglishUpperCase(item.CustomerName)+" "+item.CustomerPhone);
                    }

                }
                p.Append("--------------------------------");
                // Paid and balance lines appear only when at least one payment item exists. Paid
                // is derived as total minus RemainingAmount, not summed from the payment items.
                // With total 120 and RemainingAmount 20, ODEMELER prints 100.00 and BAKIYE prints
                // 20.00.
                if (order.Payment.PaymentItem.Count>0)
                {
                    p.BoldMode(String.Format("{0,-14}{1,2}{2,12:N2}", "ODEMELER", ":", total- order.Payment.RemainingAmount));
                    p.Append("--------------------------------");
                    p.BoldMode(String.Format("{0,-14}{1,2}{2,12:N2}", "BAKIYE", ":", order.Payment.RemainingAmount));
                }

                p.NewLine();

                // A scheduled order gets a centred warning and the delivery time as HH:mm.
                // Alignment then returns to left for the lines that follow.
                if (order.ScheduledDeliveryTime.HasValue)
                {
                    p.AlignCenter();
                    p.Append("DIKKAT ILERI TARIHLI SIPARIS");
                    p.Append(order.ScheduledDeliveryTime.Value.ToString("HH:mm"));

                    p.AlignLeft();
                }

                // Paket and GelAL orders list the customer's name line, phone, address,
                // directions, payment type and notes. The labelled lines are printed even when
                // their value is empty.
                if (order.VendorType == Types.VendorType.Paket || order.VendorType == Types.VendorType.GelAL)
                {
                    p.Append(Tools.EnglishUpperCase(order.TableName));

                    p.Append(order.CustomerPhone);

                    p.Append("ACIK ADRES : " + Tools.EnglishUpperCase(order.CustomerAddress));

                    p.Append("ADRES TARIFI : " + Tools.EnglishUpperCase(order.CustomerAddressDescription));

                    p.Append("ÖDEME TİPİ : " + Tools.EnglishUpperCase(order.PaymentRequestTypeName));

                    p.Append("ODEME NOTU : " + Tools.EnglishUpperCase(order.PaymentNote));

                    p.Append("SIPARIS NOTU " + Tools.EnglishUpperCase(order.OrderNote));
                }
                // Both the Iptal and SiparisKabulEdilemiyor statuses print the same cancel marker.
                if (order.VendorDeliveryStatusID == Types.VendorDeliveryStatus.Iptal || order.VendorDeliveryStatusID == Types.VendorDeliveryStatus.SiparisKabulEdilemiyor)
                {
                    p.Append("*****IPTAL*****");
                }

                // Restaurant and HizliSatis receipts end with a thanks line. Every other vendor
                // type ends with the check number and a barcode of ChecksID.
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.AlignCenter();
                    p.Append(Tools.EnglishUpperCase("TEŞEKKÜR EDERİZ"));
                }
                else
                {
                    p.DoubleWidth2();
                    p.AlignCenter();
                    p.Append("ADS : " + order.CheckNo.ToString());


                    // ChecksID is left-padded with zeros to 13 digits, so 4567 becomes
                    // "0000000004567". An ID already longer than 13 digits is left unchanged by
                    // PadLeft. Positions.NotPrint suppresses the human-readable digits under the
                    // bars, which is why the raw ID is appended on the next line.
                    p.Ean13(order.ChecksID.ToString().PadLeft(13, '0'), Positions.NotPrint);
                    p.Append(order.ChecksID.ToString());
                }

                p.NewLines(5);

                // Nothing reaches the printer until PrintDocument sends the accumulated buffer, so
                // the cut command is queued after all content.
                p.FullPaperCut();
                p.PrintDocument();
            }
            catch (Exception ex)
            {
                // Any exception while building or sending the receipt ends here. This includes a
                // null Name, ServiceTypeName or Payment being dereferenced. The message goes into
                // the result's valid list so the caller can see the print did not complete.
                result.valid.Add(new Validation()
                {
                    value = ex.Message 
                });
                

                // The whole order is serialized with Json.NET into parameter. The inner exception
                // message is appended when there is one. The url names this layout, so error
                // reports from the three sizes can be told apart.
                Tools.sendError(order.token, new Error {
                    code="WINPRINT",
                    companyID=order.CompanyID,
                    date=DateTime.Now,
                    description="Error : "+ex.Message+". Detail : "+(ex.InnerException!=null?ex.InnerException.Message:""),
                    name="BilPrint",
                    parameter=JsonConvert.SerializeObject(order),
                    status=1,
                    url="Bill/mm58"}
                    );
            }
            // Runs after both success and a caught failure. Clearing and reinitializing discards
            // whatever a failed job had left in the buffer.
            p.Clear();
            p.InitializePrint();
            return result;
        }
        /// <summary>
        /// Wide layout with an optional logo, bold header lines, a four-column item table that
        /// includes unit price, and a double-width total. Sub-items of an order item are not
        /// printed here.
        /// </summary>
        public ApiResult mm80(Order order)
        {
            ApiResult result = new ApiResult();          
            Printer p = new Printer(order.PrinterDeviceName, "IBM860");            
            try
            {
                Config.get();
            
                p.InitializePrint();
                p.Clear();
                p.CondensedMode(PrinterModeState.On);
                p.AlignCenter();
                p.DoubleWidth2();

                // The logo is a Base64 string converted to a bitmap by Tools.Base64StringToBitmap.
                // It is printed only when the string is non-empty.
                if (!string.IsNullOrEmpty(order.Logo))
                {
                    p.Image(Tools.Base64StringToBitmap(order.Logo));
                }


                // Header lines are printed through BoldMode instead of Append. The title or table
                // choice follows the same vendor-type rule as the 58 mm layout.
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.AlignCenter();
                    p.DoubleWidth2();
                    p.BoldMode(Tools.EnglishUpperCase(order.Title));
                }
                else
                {
                    p.AlignCenter();
                    p.DoubleWidth2();
                    p.BoldMode(Tools.EnglishUpperCase(order.TableName));
                }

                if (order.VendorType == Types.VendorType.Restaurant|| order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.AlignCenter();
                    // BranchName is printed as is here, while the 58 mm layout passes it through
                    // Tools.EnglishUpperCase.
                    p.BoldMode(order.BranchName);
                    p.NewLine();
                }
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.BoldMode("- " + Tools.EnglishUpperCase(order.TableName) + " -");
                    p.NewLine();                    
                }
                p.AlignLeft();
                p.NormalWidth();
                p.BoldMode( order.DateTime.ToString("dd.MM.yyyy") + " - ADS " + order.CheckNo.ToString());
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.BoldMode("GARSON : " +Tools.EnglishUpperCase( order.UserName));
                }
               

                p.Append("-----------------------------------------------");

                p.NormalWidth();
                // Widths 17, 8, 11 and 11 give a 47-character row: left-aligned name, then
                // right-aligned quantity, unit price and line total.
                p.Append(String.Format("{0,-17}{1,8}{2,11}{3,11:N2}", "URUN ADI", "BIRIM", "TUTAR","TOPLAM"));

                p.Append("-----------------------------------------------");
                decimal total = 0;
                foreach (var item in order.OrderItems)
                {
                    // The unit price is Amount divided by Quantity and has no N2 spec, so its
                    // digits follow the decimal's own scale, while the line total uses N2. Amount
                    // 45 with Quantity 3 gives 15 under TUTAR and 45.00 under TOPLAM.
                    p.Append(String.Format("{0,-17}{1,8}{2,11}{3,11:N2}", Tools.EnglishUpperCase(item.Name.Length > 17 ? item.Name.Substring(0, 17) : item.Name), item.Quantity.ToString() + "x" + Tools.EnglishUpperCase(item.ServiceTypeName.Length > 3 ? item.ServiceTypeName.Substring(0, 3) : item.ServiceTypeName),(item.Amount/item.Quantity), item.Amount));
                    // The name is split at 17 characters to match its column. The remainder is
                    // printed on the next line without trimming.
                    if (item.Name.Length > 17)
                    {
                        p.Append(Tools.EnglishUpperCase(item.Name.Substring(17, item.Name.Length - 17)));
                    }

                    if (!string.IsNullOrEmpty(item.ExtraProduct))
                    {
                        p.Append("  +" + Tools.EnglishUpperCase(item.ExtraProduct));
                    }
                    if (!string.IsNullOrEmpty(item.LabelProduct))
                    {
                        p.Append("  *" + Tools.EnglishUpperCase(item.LabelProduct));
                    }
                    if (!string.IsNullOrEmpty(item.Note))
                    {
                        p.Append("  !!!" + Tools.EnglishUpperCase(item.Note));
                    }
                    // As in the 58 mm layout, total is the plain sum of item amounts. It is later
                    // used to derive the paid figure.
                    total += item.Amount;

                }
                p.Append("-----------------------------------------------");
                // The total row is 6+1+17 = 24 characters, printed while DoubleWidth2 is active.
                // NormalWidth then restores normal width for the lines that follow.
                p.DoubleWidth2();
                p.BoldMode(String.Format("{0,-6}{1,1}{2,17:N2}", "TOPLAM", ":", total));
                p.NormalWidth();
                p.Append("-----------------------------------------------");
                // Payment rows are 22+1+25 = 48 characters. For Cari payments, the customer name
                // and phone are joined before being passed through Tools.EnglishUpperCase
                // together.
                foreach (var item in order.Payment.PaymentItem)
                {
                    p.Append(String.Format("{0,-22}{1,1}{2,25:N2}", Tools.EnglishUpperCase(item.PaymentTypeName), ":", item.Amount));

                    if (item.PaymentTypeID == Types.PaymentType.Cari)
                    {
                        p.Append(Tools.EnglishUpperCase(item.CustomerName + " " + item.CustomerPhone));
                    }

                }
                p.Append("-----------------------------------------------");
                // Same rule as the narrow layout: shown only with at least one payment item, with
                // paid computed as total minus RemainingAmount.
                if (order.Payment.PaymentItem.Count > 0)
                {
                    p.BoldMode(String.Format("{0,-22}{1,1}{2,25:N2}", "ODEMELER", ":", total - order.Payment.RemainingAmount));
                    p.Append("-----------------------------------------------");
                    p.BoldMode(String.Format("{0,-22}{1,1}{2,25:N2}", "BAKIYE", ":", order.Payment.RemainingAmount));
                }

                p.NewLine();

                if (order.ScheduledDeliveryTime.HasValue)
                {
                    p.AlignCenter();
                    p.Append("DIKKAT ILERI TARIHLI SIPARIS");
                    p.Append(order.ScheduledDeliveryTime.Value.ToString("HH:mm"));

                    p.AlignLeft();
                }

                // The delivery block matches the narrow layout but puts a blank line between the
                // address, directions, payment and note fields.
                if (order.VendorType == Types.VendorType.Paket || order.VendorType == Types.VendorType.GelAL)
                {
                    p.Append(Tools.EnglishUpperCase(order.TableName));

                    p.Append(order.CustomerPhone);

                    p.NewLine();
                    p.Append("ACIK ADRES : " + Tools.EnglishUpperCase(order.CustomerAddress));

                    p.NewLine();

                    p.Append("ADRES TARIFI : " + Tools.EnglishUpperCase(order.CustomerAddressDescription));

                    p.NewLine();

                    p.Append("ÖDEME TİPİ : " + Tools.EnglishUpperCase(order.PaymentRequestTypeName));
                    p.NewLine();

                    p.Append("ODEME NOTU : " + Tools.EnglishUpperCase(order.PaymentNote));
                    p.NewLine();

                    p.Append("SIPARIS NOTU " + Tools.EnglishUpperCase(order.OrderNote));
                }
                if (order.VendorDeliveryStatusID == Types.VendorDeliveryStatus.Iptal || order.VendorDeliveryStatusID == Types.VendorDeliveryStatus.SiparisKabulEdilemiyor)
                {
                    p.Append("*****IPTAL*****");
                }

                // Restaurant and HizliSatis receipts end with a centred double-width thanks line.
                // Every other vendor type gets the check number and a barcode.
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.AlignCenter();
                    p.DoubleWidth2();
                    p.Append(Tools.EnglishUpperCase("TEŞEKKÜR EDERİZ"));
                }
                else
                {
                    p.DoubleWidth2();
                    p.AlignCenter();

                    p.Append("ADS : " + order.CheckNo.ToString());


                    // Same barcode rule as the narrow layout: ChecksID is zero-padded to 13
                    // digits, and the digits are appended separately because NotPrint hides them
                    // under the bars.
                    p.Ean13(order.ChecksID.ToString().PadLeft(13, '0'), Positions.NotPrint);
                    p.Append(order.ChecksID.ToString());
                    
                }

                p.NewLines(5);

                p.FullPaperCut();

                // The buffered receipt, including the cut, is sent to the named printer in one
                // call.
                p.PrintDocument();
            }
            catch (Exception ex)
            {
                // Failures are recorded on the result and then reported exactly as in the narrow
                // layout, with url "Bill/mm80" identifying this layout.
                result.valid.Add(new Validation()
                {
                    value = ex.Message 
                });
                Tools.sendError(order.token, new Error {
                    code="WINPRINT",
                    companyID=order.CompanyID,
                    date=DateTime.Now,
                    description="Error : "+ex.Message+". Detail : "+(ex.InnerException!=null?ex.InnerException.Message:""),
                    name="BilPrint",
                    parameter=JsonConvert.SerializeObject(order),
                    status=1,
                    url="Bill/mm80"}
                    );
            }
            // The buffer is reset after both success and a caught failure, so a partly built
            // receipt is never reused.
            p.Clear();
            p.InitializePrint();
            return result;
        }
        /// <summary>
        /// Builds the same receipt as mm80, with the same logo, column widths and footer. Only the
        /// url in the error report differs.
        /// </summary>
        public ApiResult mm72(Order order)
        {
            ApiResult result = new ApiResult();          
            Printer p = new Printer(order.PrinterDeviceName, "IBM860");            
            try
            {
                Config.get();
            
                p.InitializePrint();
                p.Clear();
                p.CondensedMode(PrinterModeState.On);
                p.AlignCenter();
                p.DoubleWidth2();

                // The logo is printed only when the Base64 string is non-empty, converted by
                // Tools.Base64StringToBitmap.
                if (!string.IsNullOrEmpty(order.Logo))
                {
                    p.Image(Tools.Base64StringToBitmap(order.Logo));
                }


                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.AlignCenter();
                    p.DoubleWidth2();
                    p.BoldMode(Tools.EnglishUpperCase(order.Title));
                }
                else
                {
                    p.AlignCenter();
                    p.DoubleWidth2();
                    p.BoldMode(Tools.EnglishUpperCase(order.TableName));
                }

                if (order.VendorType == Types.VendorType.Restaurant|| order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.AlignCenter();
                    p.BoldMode(order.BranchName);
                    p.NewLine();
                }
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.BoldMode("- " + Tools.EnglishUpperCase(order.TableName) + " -");
                    p.NewLine();                    
                }
                p.AlignLeft();
                p.NormalWidth();
                p.BoldMode( order.DateTime.ToString("dd.MM.yyyy") + " - ADS " + order.CheckNo.ToString());
                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.BoldMode("GARSON : " +Tools.EnglishUpperCase( order.UserName));
                }
               

                p.Append("-----------------------------------------------");

                p.NormalWidth();
                p.Append(String.Format("{0,-17}{1,8}{2,11}{3,11:N2}", "URUN ADI", "BIRIM", "TUTAR","TOPLAM"));

                p.Append("-----------------------------------------------");
                decimal total = 0;
                foreach (var item in order.OrderItems)
                {
                    // The name is truncated at 17 characters, and the unit price is Amount divided
                    // by Quantity. Amount 45 with Quantity 3 gives 15 under TUTAR and 45.00 under
                    // TOPLAM.
                    p.Append(String.Format("{0,-17}{1,8}{2,11}{3,11:N2}", Tools.EnglishUpperCase(item.Name.Length > 17 ? item.Name.Substring(0, 17) : item.Name), item.Quantity.ToString() + "x" + Tools.EnglishUpperCase(item.ServiceTypeName.Length > 3 ? item.ServiceTypeName.Substring(0, 3) : item.ServiceTypeName),(item.Amount/item.Quantity), item.Amount));
                    if (item.Name.Length > 17)
                    {
                        p.Append(Tools.EnglishUpperCase(item.Name.Substring(17, item.Name.Length - 17)));
                    }

                    if (!string.IsNullOrEmpty(item.ExtraProduct))
                    {
                        p.Append("  +" + Tools.EnglishUpperCase(item.ExtraProduct));
                    }
                    if (!string.IsNullOrEmpty(item.LabelProduct))
                    {
                        p.Append("  *" + Tools.EnglishUpperCase(item.LabelProduct));
                    }
                    if (!string.IsNullOrEmpty(item.Note))
                    {
                        p.Append("  !!!" + Tools.EnglishUpperCase(item.Note));
                    }
                    // Only top-level item amounts are summed. This layout prints no sub-items.
                    total += item.Amount;

                }
                p.Append("-----------------------------------------------");
                p.DoubleWidth2();
                p.BoldMode(String.Format("{0,-6}{1,1}{2,17:N2}", "TOPLAM", ":", total));
                p.NormalWidth();
                p.Append("-----------------------------------------------");
                foreach (var item in order.Payment.PaymentItem)
                {
                    p.Append(String.Format("{0,-22}{1,1}{2,25:N2}", Tools.EnglishUpperCase(item.PaymentTypeName), ":", item.Amount));

                    if (item.PaymentTypeID == Types.PaymentType.Cari)
                    {
                        p.Append(Tools.EnglishUpperCase(item.CustomerName + " " + item.CustomerPhone));
                    }

                }
                p.Append("-----------------------------------------------");
                // Paid is total minus RemainingAmount: with total 120 and RemainingAmount 20,
                // ODEMELER prints 100.00 and BAKIYE prints 20.00. Both lines are skipped when
                // there are no payment items.
                if (order.Payment.PaymentItem.Count > 0)
                {
                    p.BoldMode(String.Format("{0,-22}{1,1}{2,25:N2}", "ODEMELER", ":", total - order.Payment.RemainingAmount));
                    p.Append("-----------------------------------------------");
                    p.BoldMode(String.Format("{0,-22}{1,1}{2,25:N2}", "BAKIYE", ":", order.Payment.RemainingAmount));
                }

                p.NewLine();

                if (order.ScheduledDeliveryTime.HasValue)
                {
                    p.AlignCenter();
                    p.Append("DIKKAT ILERI TARIHLI SIPARIS");
                    p.Append(order.ScheduledDeliveryTime.Value.ToString("HH:mm"));

                    p.AlignLeft();
                }

                // Delivery details for Paket and GelAL, separated by blank lines as in the 80 mm
                // layout.
                if (order.VendorType == Types.VendorType.Paket || order.VendorType == Types.VendorType.GelAL)
                {
                    p.Append(Tools.EnglishUpperCase(order.TableName));

                    p.Append(order.CustomerPhone);

                    p.NewLine();
                    p.Append("ACIK ADRES : " + Tools.EnglishUpperCase(order.CustomerAddress));

                    p.NewLine();

                    p.Append("ADRES TARIFI : " + Tools.EnglishUpperCase(order.CustomerAddressDescription));

                    p.NewLine();

                    p.Append("ÖDEME TİPİ : " + Tools.EnglishUpperCase(order.PaymentRequestTypeName));
                    p.NewLine();

                    p.Append("ODEME NOTU : " + Tools.EnglishUpperCase(order.PaymentNote));
                    p.NewLine();

                    p.Append("SIPARIS NOTU " + Tools.EnglishUpperCase(order.OrderNote));
                }
                if (order.VendorDeliveryStatusID == Types.VendorDeliveryStatus.Iptal || order.VendorDeliveryStatusID == Types.VendorDeliveryStatus.SiparisKabulEdilemiyor)
                {
                    p.Append("*****IPTAL*****");
                }

                if (order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis)
                {
                    p.AlignCenter();
                    p.DoubleWidth2();
                    p.Append(Tools.EnglishUpperCase("TEŞEKKÜR EDERİZ"));
                }
                else
                {
                    p.DoubleWidth2();
                    p.AlignCenter();
                    p.Append("ADS : " + order.CheckNo.ToString());


                    // ChecksID is zero-padded to 13 digits, so 4567 becomes "0000000004567". The
                    // plain ID is appended below because NotPrint hides the barcode's text.
                    p.Ean13(order.ChecksID.ToString().PadLeft(13, '0'), Positions.NotPrint);
                    p.Append(order.ChecksID.ToString());
                }

                p.NewLines(5);

                p.FullPaperCut();
                // Sends the buffer holding the receipt and the cut command to the printer named in
                // the order.
                p.PrintDocument();
            }
            catch (Exception ex)
            {
                result.valid.Add(new Validation()
                {
                    value = ex.Message 
                });
                

                // The error report carries the serialized order and url "Bill/mm72", so failures
                // from this layout can be told apart from the mm80 ones.
                Tools.sendError(order.token, new Error {
                    code="WINPRINT",
                    companyID=order.CompanyID,
                    date=DateTime.Now,
                    description="Error : "+ex.Message+". Detail : "+(ex.InnerException!=null?ex.InnerException.Message:""),
                    name="BilPrint",
                    parameter=JsonConvert.SerializeObject(order),
                    status=1,
                    url="Bill/mm72"}
                    );
            }
            // The buffer is cleared and the printer reinitialized after both success and a caught
            // failure, before the result is returned.
            p.Clear();
            p.InitializePrint();
            return result;
        }
    }
}
