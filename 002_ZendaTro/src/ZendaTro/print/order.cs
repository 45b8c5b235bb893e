/*
 * Prints an order ticket on ESC/POS printers through ESC_POS_USB_NET, with one layout per paper
 * width. print picks mm58, mm72 or mm80 from PrinterColumnSizeID. Each layout takes a JSON
 * snapshot of the order and, for every non-empty name in PrinterDeviceName, rebuilds a fresh copy
 * from it, lays out the header, item lines and closing notes, then cuts and sends the ticket. The
 * copies matter because the layout steps overwrite item names and parent IDs. A failure inside a
 * device's try block is added to the returned ApiResult and reported through Tools.sendError, and
 * the loop then goes on to the next device.
 */
using ESC_POS_USB_NET.Enums;
using ESC_POS_USB_NET.Printer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZendaTro.Conf;
using ZendaTro.Models;
using ZendaTro.Models.Pos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace ZendaTro.print
{
    /// <summary>
    /// Keeps no state between calls; each call builds its own printers and its own result.
    /// </summary>
    public class order
    {

        /// <summary>
        /// The three checks are independent, but only one can match a given width. An unlisted
        /// width returns the fresh ApiResult with nothing printed.
        /// </summary>
        public ApiResult print(Models.Pos.Order order)
        {
            ApiResult result = new ApiResult();

            if (order.PrinterColumnSizeID == Types.PrinterColumnSizeType.MM58)
            {
                result = mm58(order);
            }

            if (order.PrinterColumnSizeID == Types.PrinterColumnSizeType.MM72)
            {
                result = mm72(order);
            }

            if (order.PrinterColumnSizeID == Types.PrinterColumnSizeType.MM80)
            {
                result = mm80(order);
            }

            return result;
        }

        /// <summary>
        /// Lays out the 58 mm ticket. Each item line has a quantity column padded to 12 characters
        /// and a name column padded to 18.
        /// </summary>
        public ApiResult mm58(Models.Pos.Order order)
        {
            ApiResult result = new ApiResult();

            // Empty entries are dropped, so "Kitchen,,Bar," gives two devices, "Kitchen" and
            // "Bar". A null PrinterDeviceName throws here, before any try block, so the exception
            // goes straight to the caller.
            List<string> lstPrinterDevice = order.PrinterDeviceName.Split(',').Where(p => !string.IsNullOrEmpty(p)).ToList();

            // The snapshot is taken once, before any device changes the order. Without it a second
            // device would reuse the changed items: "Soup" with ParentID 3 becomes "   Soup" on
            // the first pass and would print as "      Soup" on the next.
            JToken received = JToken.FromObject(order);
            foreach (string printerDevice in lstPrinterDevice)
            {
                // From here on, order is this device's own copy. The error report below serializes
                // this copy, including any changes made before the failure.
                order = received.ToObject<Models.Pos.Order>();
                // The printer is built outside the try block, so an exception from this
                // constructor ends the whole method and skips the remaining devices.
                Printer printer = new Printer(printerDevice, "IBM860");
                try
                {
                    // Called afresh for every device and inside the try, so an exception it throws
                    // is reported as this device's print failure.
                    Config.get();

                    // The printer is reset before building, so this ticket starts from a clean
                    // state whatever the previous device's run left behind.
                    printer.InitializePrint();
                    printer.Clear();

                    printer.NewLines(3);

                    printer.AlignCenter();
                    printer.BoldMode(PrinterModeState.On);
                    // The two header lines print bold and at DoubleWidth3; bold and width go back
                    // to normal right after them.
                    printer.DoubleWidth3();
                    printer.Append("- " + Tools.EnglishUpperCase(order.PrinterName) + " -");
                    printer.Append("- " + Tools.EnglishUpperCase(order.TableName) + " -");
                    printer.BoldMode(PrinterModeState.Off);
                    printer.AlignLeft();
                    printer.NormalWidth();
                    printer.NewLine();

                    printer.AlignLeft();
                    printer.NormalWidth();

                    // Order time as day.month.year hours:minutes, then " - " and the order number.
                    printer.Append(order.DateTime.ToString("dd.MM.yyyy HH:mm") + " - " + order.OrderNo.ToString());
                    // Here the "GARSON : " label is upper-cased together with the user name, while
                    // the "MUSTERI:" label sits outside the upper-casing.
                    printer.Append(order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis ? Tools.EnglishUpperCase("GARSON : " + order.UserName) : "MUSTERI:" + Tools.EnglishUpperCase(order.CustomerName));
                    printer.Append(".................................");
                    printer.NormalWidth();

                    // Pre-pass over the items in list order. When an item's ParentID differs from
                    // the next item's, the earlier item's ParentID is set to 0, so it prints
                    // without indent. For example, ParentIDs 5,5,0 become 5,0,0. Only items
                    // followed by a sibling with the same parent stay indented, and the last item
                    // is never changed. This changes only this device's copy of the order, so
                    // every device prints the ticket as it was received.
                    for (int i = 0; i < order.OrderItems.Count; i++)
                    {
                        // The first item has no earlier item to compare with, so the reset starts
                        // at the second.
                        if (i > 0)
                        {
                            if (order.OrderItems.Count > i)
                            {
                                if (order.OrderItems[i - 1].ParentID != order.OrderItems[i].ParentID)
                                {
                                    order.OrderItems[i - 1].ParentID = 0;
                                }
                            }
                        }
                    }

                    //print order item 
                    foreach (var item in order.OrderItems.ToList())
                    {
                        // A separator prints a dotted rule, and none of its other fields are
                        // printed.
                        if (item.ProductTypeID == Types.ProductType.Seperator)
                        {
                            printer.Separator('.');
                        }
                        else
                        {
                            string subMenuTab = "";

                            // After the pre-pass, only an item whose next item shares its nonzero
                            // ParentID, or a last item with a nonzero ParentID, gets the indent.
                            if (item.ParentID > 0)
                            {
                                subMenuTab = "   ";
                            }
                            else
                            {
                                subMenuTab = "";
                            }

                            if (item.isPrintCategory)
                            {
                                // For example, FullCategoryName "Drinks" with a SetMenu item
                                // "Cola" gives "Drinks / Cola !MENU", passed through
                                // Tools.EnglishUpperCase.
                                item.Name = Tools.EnglishUpperCase(item.FullCategoryName + " / " + item.Name + (item.ProductTypeID == Types.ProductType.SetMenu ? " !MENU" : ""));
                            }

                            // The indent becomes part of Name, so its three spaces count toward
                            // the 19-character wrap below.
                            item.Name = subMenuTab + item.Name;

                            // The left column is the indent, the quantity, "x" and up to three
                            // characters of ServiceTypeName. Quantity 2 with "Paket" gives "2x"
                            // followed by "Pak" through Tools.EnglishUpperCase. Padding sets a
                            // minimum width only, so a longer left column pushes the name to the
                            // right.
                            printer.Append(string.Format("{0,-12}{1,-18:N2}",
                                                         subMenuTab + item.Quantity.ToString() + "x" + Tools.EnglishUpperCase(item.ServiceTypeName.Length > 3 ? item.ServiceTypeName.Substring(0, 3) : item.ServiceTypeName),
                                                         Tools.EnglishUpperCase(item.Name.Length > 19 ? item.Name.Substring(0, 19) : item.Name)));

                            // Only one continuation line is printed, under the name column with
                            // leading spaces trimmed. "   Grilled Chicken Wrap" (23 characters)
                            // prints "   Grilled Chicken " first and then "Wrap"; any remainder
                            // past that is printed uncut.
                            if (item.Name.Length > 19)
                            {
                                printer.Append(string.Format("{0,-12}{1,-18:N2}",
                                                        "",
                                                        Tools.EnglishUpperCase(item.Name.Substring(19).TrimStart(' '))));
                            }

                            // The optional detail lines follow in a fixed order: label, extras,
                            // cooking type, note, product contents and release markers. Each one
                            // is skipped when its field is empty, and each carries the item's
                            // indent.
                            if (!string.IsNullOrEmpty(item.LabelProduct))
                                printer.Append(subMenuTab + "  !" + Tools.EnglishUpperCase(item.LabelProduct));

                            if (!string.IsNullOrEmpty(Tools.EnglishUpperCase(item.ExtraProduct)))
                                printer.Append(subMenuTab + "  +" + Tools.EnglishUpperCase(item.ExtraProduct));

                            // The cooking line starts with 12 blanks, so it lines up under the
                            // item name.
                            if (!string.IsNullOrEmpty(item.cookTypeName))
                                printer.Append(string.Format("{0,-12}{1,-18:N2}",
                                                            "",
                                                            subMenuTab + "PISIRME : " + Tools.EnglishUpperCase(item.cookTypeName)));

                            if (!string.IsNullOrEmpty(item.Note))
                                printer.Append(subMenuTab + "  ***" + Tools.EnglishUpperCase(item.Note));

                            // Product contents print as a "URUN ICERIGI:" heading line followed by
                            // the contents on their own line.
                            if (!string.IsNullOrEmpty(item.StaticOrderNote))
                            {
                                printer.Append(subMenuTab + "URUN ICERIGI:");
                                printer.Append(subMenuTab + Tools.EnglishUpperCase(item.StaticOrderNote));
                            }

                            // With ReleaseOrderMinute 15 and no FireUpUserID, the two lines are
                            // "***MARS ICIN BEKLE***" and "***MANUEL 15DK***".
                            if (item.isReleaseOrder)
                            {
                                if (item.FireUpUserID > 0) // print for fire up busyment
                                {
                                    printer.Append(subMenuTab + "***MARSLA***");
                                }
                                else
                                {
                                    printer.Append(subMenuTab + "***MARS ICIN BEKLE***");
                                    printer.Append(subMenuTab + "***MANUEL " + item.ReleaseOrderMinute + "DK***");
                                }
                            }
                        }
                    }

                    printer.NewLine();

                    // Only the time of day is printed, so a scheduled order for a later day shows
                    // no date.
                    if (order.ScheduledDeliveryTime.HasValue)
                    {
                        printer.AlignCenter();
                        printer.Append("DIKKAT ILERI TARIHLI SIPARIS");
                        printer.BoldMode(PrinterModeState.On);
                        // The time is on the 24-hour clock, like the order time above.
                        printer.Append(order.ScheduledDeliveryTime.Value.ToString("HH:mm"));
                        printer.BoldMode(PrinterModeState.Off);
                        printer.AlignLeft();
                    }

                    // Appended on every ticket, even when no order note is set.
                    printer.Append(Tools.EnglishUpperCase(order.OrderNote));
                    // Five blank lines are fed before the cut, and the send comes last, once the
                    // whole ticket is built.
                    printer.NewLines(5);
                    printer.FullPaperCut();
                    printer.PrintDocument();
                }
                catch (Exception ex)
                {
                    // One message is added per failed device, so an empty valid list means no
                    // device raised an exception inside its try block.
                    result.valid.Add(new Validation { value = ex.Message });
                    // The report's description joins the exception message with any inner message,
                    // url names this layout, and parameter holds this device's copy of the order
                    // as JSON.
                    Tools.sendError(order.token, new Error
                    {
                        code = "WINPRINT",
                        companyID = order.CompanyID,
                        date = DateTime.Now,
                        description = "Error : " + ex.Message + ". Detail : " + (ex.InnerException != null ? ex.InnerException.Message : ""),
                        name = "BilPrint",
                        parameter = JsonConvert.SerializeObject(order),
                        status = 1,
                        url = "Order/mm58"
                    });
                }

                // Runs after every device, whether it printed or failed, so the next device starts
                // from a reset printer.
                printer.Clear();
                printer.InitializePrint();
            }

            // Holds the messages from every failed device, gathered across all the devices.
            return result;
        }

        /// <summary>
        /// Layout for 72 mm paper. It matches the 58 mm layout line for line, but reports its
        /// failures under its own url.
        /// </summary>
        public ApiResult mm72(Models.Pos.Order order)
        {
            ApiResult result = new ApiResult();

            // The same device split as mm58, with the same rules for empty entries and the same
            // failure on null.
            List<string> lstPrinterDevice = order.PrinterDeviceName.Split(',').Where(p => !string.IsNullOrEmpty(p)).ToList();

            // Each device again gets a fresh copy from this snapshot, so the name prefixes and
            // parent resets made below never pile up across devices.
            JToken received = JToken.FromObject(order);
            foreach (string printerDevice in lstPrinterDevice)
            {
                order = received.ToObject<Models.Pos.Order>();
                Printer printer = new Printer(printerDevice, "IBM860");
                try
                {
                    Config.get();

                    printer.InitializePrint();
                    printer.Clear();

                    printer.NewLines(3);

                    printer.AlignCenter();
                    printer.BoldMode(PrinterModeState.On);
                    printer.DoubleWidth3();
                    printer.Append("- " + Tools.EnglishUpperCase(order.PrinterName) + " -");
                    printer.Append("- " + Tools.EnglishUpperCase(order.TableName) + " -");
                    printer.BoldMode(PrinterModeState.Off);
                    printer.AlignLeft();
                    printer.NormalWidth();
                    printer.NewLine();

                    printer.AlignLeft();
                    printer.NormalWidth();

                    printer.Append(order.DateTime.ToString("dd.MM.yyyy HH:mm") + " - " + order.OrderNo.ToString());
                    printer.Append(order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis ? Tools.EnglishUpperCase("GARSON : " + order.UserName) : "MUSTERI:" + Tools.EnglishUpperCase(order.CustomerName));
                    printer.Append(".................................");
                    printer.NormalWidth();

                    // The same ParentID reset as mm58: an item keeps its indent only when the next
                    // item shares its ParentID, and the last item is left as it is.
                    for (int i = 0; i < order.OrderItems.Count; i++)
                    {
                        if (i > 0)
                        {
                            if (order.OrderItems.Count > i)
                            {
                                if (order.OrderItems[i - 1].ParentID != order.OrderItems[i].ParentID)
                                {
                                    order.OrderItems[i - 1].ParentID = 0;
                                }
                            }
                        }
                    }

                    //print order item 
                    foreach (var item in order.OrderItems.ToList())
                    {
                        if (item.ProductTypeID == Types.ProductType.Seperator)
                        {
                            printer.Separator('.');
                        }
                        else
                        {
                            string subMenuTab = "";

                            if (item.ParentID > 0)
                            {
                                subMenuTab = "   ";
                            }
                            else
                            {
                                subMenuTab = "";
                            }

                            if (item.isPrintCategory)
                            {
                                item.Name = Tools.EnglishUpperCase(item.FullCategoryName + " / " + item.Name + (item.ProductTypeID == Types.ProductType.SetMenu ? " !MENU" : ""));
                            }

                            item.Name = subMenuTab + item.Name;

                            // The same 12- and 18-character padding and 19-character wrap as the
                            // 58 mm layout.
                            printer.Append(string.Format("{0,-12}{1,-18:N2}",
                                                         subMenuTab + item.Quantity.ToString() + "x" + Tools.EnglishUpperCase(item.ServiceTypeName.Length > 3 ? item.ServiceTypeName.Substring(0, 3) : item.ServiceTypeName),
                                                         Tools.EnglishUpperCase(item.Name.Length > 19 ? item.Name.Substring(0, 19) : item.Name)));

                            if (item.Name.Length > 19)
                            {
                                printer.Append(string.Format("{0,-12}{1,-18:N2}",
                                                        "",
                                                        Tools.EnglishUpperCase(item.Name.Substring(19).TrimStart(' '))));
                            }

                            if (!string.IsNullOrEmpty(item.LabelProduct))
                                printer.Append(subMenuTab + "  !" + Tools.EnglishUpperCase(item.LabelProduct));

                            if (!string.IsNullOrEmpty(Tools.EnglishUpperCase(item.ExtraProduct)))
                                printer.Append(subMenuTab + "  +" + Tools.EnglishUpperCase(item.ExtraProduct));

                            if (!string.IsNullOrEmpty(item.cookTypeName))
                                printer.Append(string.Format("{0,-12}{1,-18:N2}",
                                                            "",
                                                            subMenuTab + "PISIRME : " + Tools.EnglishUpperCase(item.cookTypeName)));

                            if (!string.IsNullOrEmpty(item.Note))
                                printer.Append(subMenuTab + "  ***" + Tools.EnglishUpperCase(item.Note));

                            if (!string.IsNullOrEmpty(item.StaticOrderNote))
                            {
                                printer.Append(subMenuTab + "URUN ICERIGI:");
                                printer.Append(subMenuTab + Tools.EnglishUpperCase(item.StaticOrderNote));
                            }

                            if (item.isReleaseOrder)
                            {
                                if (item.FireUpUserID > 0) // print for fire up busyment
                                {
                                    printer.Append(subMenuTab + "***MARSLA***");
                                }
                                else
                                {
                                    printer.Append(subMenuTab + "***MARS ICIN BEKLE***");
                                    printer.Append(subMenuTab + "***MANUEL " + item.ReleaseOrderMinute + "DK***");
                                }
                            }
                        }
                    }

                    printer.NewLine();

                    if (order.ScheduledDeliveryTime.HasValue)
                    {
                        printer.AlignCenter();
                        printer.Append("DIKKAT ILERI TARIHLI SIPARIS");
                        printer.BoldMode(PrinterModeState.On);
                        printer.Append(order.ScheduledDeliveryTime.Value.ToString("HH:mm"));
                        printer.BoldMode(PrinterModeState.Off);
                        printer.AlignLeft();
                    }

                    printer.Append(Tools.EnglishUpperCase(order.OrderNote));
                    printer.NewLines(5);
                    printer.FullPaperCut();
                    printer.PrintDocument();
                }
                catch (Exception ex)
                {
                    // Failures here are reported with url "Order/mm72" and the same code, name and
                    // status as the other layouts.
                    result.valid.Add(new Validation { value = ex.Message });
                    Tools.sendError(order.token, new Error
                    {
                        code = "WINPRINT",
                        companyID = order.CompanyID,
                        date = DateTime.Now,
                        description = "Error : " + ex.Message + ". Detail : " + (ex.InnerException != null ? ex.InnerException.Message : ""),
                        name = "BilPrint",
                        parameter = JsonConvert.SerializeObject(order),
                        status = 1,
                        url = "Order/mm72"
                    });
                }

                // The printer is reset after each device, whether it printed or failed.
                printer.Clear();
                printer.InitializePrint();
            }

            return result;
        }


        /// <summary>
        /// Lays out the 80 mm ticket. It differs from mm58 in a DoubleWidth2 header, a condensed
        /// double-width body, a waiter line without its label, a dashed rule, and a name column
        /// padded to 26 characters.
        /// </summary>
        public ApiResult mm80(Models.Pos.Order order)
        {
            ApiResult result = new ApiResult();

            // The same comma split as the other layouts; empty entries are skipped, and a null
            // value throws before any try block.
            List<string> lstPrinterDevice = order.PrinterDeviceName.Split(',').Where(p => !string.IsNullOrEmpty(p)).ToList();

            // The per-device snapshot keeps each printer's copy of the items free of the changes
            // made for earlier devices.
            JToken received = JToken.FromObject(order);
            foreach (string printerDevice in lstPrinterDevice)
            {
                order = received.ToObject<Models.Pos.Order>();
                Printer printer = new Printer(printerDevice, "IBM860");
                try
                {
                    Config.get();

                    printer.InitializePrint();
                    printer.Clear();

                    printer.NewLines(3);

                    printer.AlignCenter();
                    printer.BoldMode(PrinterModeState.On);
                    printer.DoubleWidth2();
                    printer.Append("- " + Tools.EnglishUpperCase(order.PrinterName) + " -");
                    printer.Append("- " + Tools.EnglishUpperCase(order.TableName) + " -");
                    printer.BoldMode(PrinterModeState.Off);
                    printer.AlignLeft();
                    printer.NormalWidth();
                    printer.NewLine();

                    printer.AlignLeft();
                    printer.NormalWidth();

                    // The mode set here stays on through the item lines and closing notes, because
                    // nothing turns it off before the cut.
                    printer.DoubleWidth2();
                    printer.CondensedMode(PrinterModeState.On);
                    printer.DoubleWidth2();

                    printer.Append(order.DateTime.ToString("dd.MM.yyyy HH:mm") + " - " + order.OrderNo.ToString());
                    // Unlike mm58 and mm72, the waiter line prints only the upper-cased user name,
                    // with no label.
                    printer.Append(order.VendorType == Types.VendorType.Restaurant || order.VendorType == Types.VendorType.HizliSatis ? Tools.EnglishUpperCase(order.UserName) : "MUSTERI:" + Tools.EnglishUpperCase(order.CustomerName));
                    printer.Append("--------------------------------");

                    // The same ParentID reset as the other layouts, run on this device's copy of
                    // the order.
                    for (int i = 0; i < order.OrderItems.Count; i++)
                    {
                        if (i > 0)
                        {
                            if (order.OrderItems.Count > i)
                            {
                                if (order.OrderItems[i - 1].ParentID != order.OrderItems[i].ParentID)
                                {
                                    order.OrderItems[i - 1].ParentID = 0;
                                }
                            }
                        }
                    }

                    //print order item 
                    foreach (var item in order.OrderItems.ToList())
                    {
                        if (item.ProductTypeID == Types.ProductType.Seperator)
                        {
                            printer.Separator('.');
                        }
                        else
                        {
                            string subMenuTab = "";

                            if (item.ParentID > 0)
                            {
                                subMenuTab = "   ";
                            }
                            else
                            {
                                subMenuTab = "";
                            }

                            if (item.isPrintCategory)
                            {
                                item.Name = Tools.EnglishUpperCase(item.FullCategoryName + " / " + item.Name + (item.ProductTypeID == Types.ProductType.SetMenu ? " !MENU" : ""));
                            }

                            item.Name = subMenuTab + item.Name;

                            // Only the padding grows to 26 here; names still wrap at 19
                            // characters, so a 30-character name splits after its 19th character
                            // just as it does on 58 mm.
                            printer.Append(string.Format("{0,-12}{1,-26:N2}",
                                                         subMenuTab + item.Quantity.ToString() + "x" + Tools.EnglishUpperCase(item.ServiceTypeName.Length > 3 ? item.ServiceTypeName.Substring(0, 3) : item.ServiceTypeName),
                                                         Tools.EnglishUpperCase(item.Name.Length > 19 ? item.Name.Substring(0, 19) : item.Name)));

                            if (item.Name.Length > 19)
                            {
                                printer.Append(string.Format("{0,-12}{1,-26:N2}",
                                                        "",
                                                        Tools.EnglishUpperCase(item.Name.Substring(19).TrimStart(' '))));
                            }

                            if (!string.IsNullOrEmpty(item.LabelProduct))
                                printer.Append(subMenuTab + "  !" + Tools.EnglishUpperCase(item.LabelProduct));

                            if (!string.IsNullOrEmpty(Tools.EnglishUpperCase(item.ExtraProduct)))
                                printer.Append(subMenuTab + "  +" + Tools.EnglishUpperCase(item.ExtraProduct));

                            if (!string.IsNullOrEmpty(item.cookTypeName))
                                printer.Append(string.Format("{0,-12}{1,-26:N2}",
                                                            "",
                                                            subMenuTab + "PISIRME : " + Tools.EnglishUpperCase(item.cookTypeName)));

                            if (!string.IsNullOrEmpty(item.Note))
                                printer.Append(subMenuTab + "  ***" + Tools.EnglishUpperCase(item.Note));

                            if (!string.IsNullOrEmpty(item.StaticOrderNote))
                            {
                                printer.Append(subMenuTab + "URUN ICERIGI:");
                                printer.Append(subMenuTab + Tools.EnglishUpperCase(item.StaticOrderNote));
                            }

                            if (item.isReleaseOrder)
                            {
                                if (item.FireUpUserID > 0) // print for fire up busyment
                                {
                                    printer.Append(subMenuTab + "***MARSLA***");
                                }
                                else
                                {
                                    printer.Append(subMenuTab + "***MARS ICIN BEKLE***");
                                    printer.Append(subMenuTab + "***MANUEL " + item.ReleaseOrderMinute + "DK***");
                                }
                            }
                        }
                    }

                    printer.NewLine();

                    if (order.ScheduledDeliveryTime.HasValue)
                    {
                        printer.AlignCenter();
                        printer.Append("DIKKAT ILERI TARIHLI SIPARIS");
                        printer.BoldMode(PrinterModeState.On);
                        printer.Append(order.ScheduledDeliveryTime.Value.ToString("HH:mm"));
                        printer.BoldMode(PrinterModeState.Off);
                        printer.AlignLeft();
                    }

                    printer.Append(Tools.EnglishUpperCase(order.OrderNote));
                    printer.NewLines(5);
                    printer.FullPaperCut();
                    printer.PrintDocument();
                }
                catch (Exception ex)
                {
                    // Failures here are reported with url "Order/mm80"; the message also goes into
                    // the returned result.
                    result.valid.Add(new Validation { value = ex.Message });
                    Tools.sendError(order.token, new Error
                    {
                        code = "WINPRINT",
                        companyID = order.CompanyID,
                        date = DateTime.Now,
                        description = "Error : " + ex.Message + ". Detail : " + (ex.InnerException != null ? ex.InnerException.Message : ""),
                        name = "BilPrint",
                        parameter = JsonConvert.SerializeObject(order),
                        status = 1,
                        url = "Order/mm80"
                    });
                }

                // The printer is reset after each device, so condensed mode and double width do
                // not carry over to the next device's ticket.
                printer.Clear();
                printer.InitializePrint();
            }

            return result;
        }
    }
}
