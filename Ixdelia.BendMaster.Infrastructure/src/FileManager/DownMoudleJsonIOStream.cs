/*
 * Saves a DownMoudle die description to an XML tool file and loads one back through IOutInStream.
 * Export edits a document in place: it loads the target file if it exists, otherwise builds a
 * default V-die template. It then overwrites only the safety distance, DieMute, tool name,
 * creation time and segment list before saving. Import reads each value from the first element of
 * the matching name anywhere in the document. Fields that Export never writes, such as height,
 * radius, angle, image and template, therefore come from whatever the file or template already
 * held.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Ixdelia.BendMaster.Infrastructure.FileManager
{
    /// <summary>
    /// Holds no state, so one instance can export and import any number of files; each call loads
    /// or builds its own XDocument.
    /// </summary>
    public class DownMoudleJsonIOStream : IOutInStream<DownMoudle>
    {
        /// <summary>
        /// Overwrites the file at path after editing; value, SLength and ShiftPoint must be
        /// non-null, while a null MoudleSegments is allowed. The file is loaded and edited rather
        /// than rewritten, so the other elements of an existing file, including ones this class
        /// never reads, are saved back unchanged.
        /// </summary>
        public void Export(DownMoudle value, string path)
        {
            XDocument doc;

            // An existing file keeps its own height, radius, angle, template and image; only a new
            // file gets the template defaults. A first save followed by Import on a new path
            // therefore gives Height 120, Ra 1, Angle 0, VLength 0, ShapeType STANDARD_DIE and
            // ImageStr as the text "null".
            if (File.Exists(path))
            {
                // 如果文件已存在，则加载该文件
                doc = XDocument.Load(path);
            }
            else
            {
                // The template has no DieMute and no VOpening element. DieMute is added below
                // when ShiftPoint is written; VOpening is not, so Import reads it back as 0. The
                // template's segment entries are named "Segement" and sit directly under
                // IxdeliaData. Import only reads "Segment", so these entries are never loaded as
                // segments.
                doc = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("IxdeliaData", new XElement("ToolDefinition", new XElement("DateTimeCreated", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Text"),
                  new XAttribute((XName) "value", (object) DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"))
                }), new XElement("Version", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Text"),
                  new XAttribute((XName) "value", (object) "1.0")
                }), new XElement("ToolName", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Text"),
                  new XAttribute((XName) "value", (object) "Standard")
                }), new XElement("ToolDescription", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Text"),
                  new XAttribute((XName) "value", (object) "VDieTemplate")
                }), new XElement("ToolType", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Enumeration"),
                  new XAttribute((XName) "value", (object) "Die")
                }), new XElement("ToolTemplate", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Enumeration"),
                  new XAttribute((XName) "value", (object) "VDieTemplate")
                }), new XElement("ToolResistance", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "空"),
                  new XAttribute((XName) "value", (object) "空")
                }), new XElement("ToolHeight", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "MilliMeter"),
                  new XAttribute((XName) "value", (object) "120")
                }), new XElement("ToolPartID", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "NaturalNumber"),
                  new XAttribute((XName) "value", (object) "1")
                }), new XElement("ToolCrossSection", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Outline"),
                  new XAttribute((XName) "value", (object) "9-50 120 -50 0 false -50 0 50 0 false 50 0 50 120 false 50 120 6.43481 120 false 6.43481 120 5.70346 119.682 true false 6.43481 119 5.70346 119.682 0 113.566 false 0 113.566 -5.70346 119.682 false -5.70346 119.682 -6.43481 119.682 true false -6.43481 119 -6.43481 120 -50 120 false")
                }), new XElement("ToolSupportType", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Enumeration"),
                  new XAttribute((XName) "value", (object) "Shoulder")
                }), new XElement("ToolImage", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Text"),
                  new XAttribute((XName) "value", (object) "null")
                }), new XElement("VersionCreated", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Text"),
                  new XAttribute((XName) "value", (object) "")
                }), new XElement("VersionLastEdit", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Text"),
                  new XAttribute((XName) "value", (object) "")
                }), new XElement("ToolPreference", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Enumeration"),
                  new XAttribute((XName) "value", (object) "Regular")
                }), new XElement("MachineMountPoint", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Position"),
                  new XAttribute((XName) "value", (object) "-10 0 0 0 0 1 0")
                }), new XElement("MachineMountPointTurned", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Position"),
                  new XAttribute((XName) "value", (object) "10 0 0 0 0 1 0")
                }), new XElement("ToolDefinitionPart", new object[4]
                {
                  new XElement("ToolPartID", new object[2]
                  {
                    new XAttribute((XName) "unit", (object) "NaturalNumber"),
                    new XAttribute((XName) "value", (object) "0")
                  }),
                  new XElement("ToolCrossSection", new object[2]
                  {
                    new XAttribute((XName) "unit", (object) "Outline"),
                    new XAttribute((XName) "value", (object) "9-50 120 -50 0 false -50 0 50 0 false 50 0 50 120 false 50 120 6.43481 120 false 6.43481 120 5.70346 119.682 true false 6.43481 119 5.70346 119.682 0 113.566 false 0 113.566 -5.70346 119.682 false -5.70346 119.682 -6.43481 119.682 true false -6.43481 119 -6.43481 120 -50 120 false")
                  }),
                  new XElement("RadiusToolFeature", new object[3]
                  {
                    new XElement("ToolRadius", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "MilliMeter"),
                      new XAttribute((XName) "value", (object) "1")
                    }),
                    new XElement("ToolFeaturePosition", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Position"),
                      new XAttribute((XName) "value", (object) "0 - 99  0 0 0 1 180")
                    }),
                    new XElement("ToolFeatureID", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "NaturalNumber"),
                      new XAttribute((XName) "value", (object) "0")
                    })
                  }),
                  new XElement("PunchAirBendToolFeatureGroup", new object[4]
                  {
                    new XElement("ToolFeatureGroupPosition", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Position"),
                      new XAttribute((XName) "value", (object) "0 -100 0 0 0 1 180")
                    }),
                    new XElement("ToolFeatureReference", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "NaturalNumber"),
                      new XAttribute((XName) "value", (object) "0")
                    }),
                    new XElement("ToolAngle", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Degrees"),
                      new XAttribute((XName) "value", (object) "0")
                    }),
                    new XElement("ToolResistance", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "KiloNewtonPerMm"),
                      new XAttribute((XName) "value", (object) "0")
                    })
                  })
                }), new XElement("DefalutAdapterName", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "Text"),
                  new XAttribute((XName) "value", (object) "空")
                }), new XElement("XSafe", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "MilliMetter"),
                  new XAttribute((XName) "value", (object) "4")
                }), new XElement("XSafeOffset", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "MilliMetter"),
                  new XAttribute((XName) "value", (object) "4")
                }), new XElement("XSafeTurened", new object[2]
                {
                  new XAttribute((XName) "unit", (object) "MilliMetter"),
                  new XAttribute((XName) "value", (object) "10.5")
                })), new XElement("Segments", new object[5]
                {
                  new XElement("Segement", new object[4]
                  {
                    new XElement("HasLeftHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("HasRightHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("SegmentLength", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "MilliMeter"),
                      new XAttribute((XName) "value", (object) "0")
                    }),
                    new XElement("NrOfSegments", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "NaturalNumber"),
                      new XAttribute((XName) "value", (object) "2")
                    })
                  }),
                  new XElement("Segement", new object[4]
                  {
                    new XElement("HasLeftHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("HasRightHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("SegmentLength", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "MilliMeter"),
                      new XAttribute((XName) "value", (object) "20")
                    }),
                    new XElement("NrOfSegments", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "NaturalNumber"),
                      new XAttribute((XName) "value", (object) "2")
                    })
                  }),
                  new XElement("Segement", new object[4]
                  {
                    new XElement("HasLeftHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("HasRightHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("SegmentLength", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "MilliMeter"),
                      new XAttribute((XName) "value", (object) "25")
                    }),
                    new XElement("NrOfSegments", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "NaturalNumber"),
                      new XAttribute((XName) "value", (object) "2")
                    })
                  }),
                  new XElement("Segement", new object[4]
                  {
                    new XElement("HasLeftHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("HasRightHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("SegmentLength", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "MilliMeter"),
                      new XAttribute((XName) "value", (object) "30")
                    }),
                    new XElement("NrOfSegments", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "NaturalNumber"),
                      new XAttribute((XName) "value", (object) "2")
                    })
                  }),
                  new XElement("Segement", new object[4]
                  {
                    new XElement("HasLeftHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("HasRightHeel", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "Boolean"),
                      new XAttribute((XName) "value", (object) "false")
                    }),
                    new XElement("SegmentLength", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "MilliMeter"),
                      new XAttribute((XName) "value", (object) "35")
                    }),
                    new XElement("NrOfSegments", new object[2]
                    {
                      new XAttribute((XName) "unit", (object) "NaturalNumber"),
                      new XAttribute((XName) "value", (object) "2")
                    })
                  })
                })));
            }

            // 更新或创建元素和属性
            doc.Descendants("XSafe").FirstOrDefault()?.SetAttributeValue("value", value.SLength.Value);
            // If the file has no DieMute element, as with a freshly built template, one is added
            // under the first ToolDefinition before the value is written.
            XElement dieMute = doc.Descendants("DieMute").FirstOrDefault();
            // Unlike XSafe, ToolName and DateTimeCreated, which are skipped when their element is
            // absent, DieMute is always made writable. When a file already has one, only its value
            // attribute changes and it stays where it is in the document.
            if (dieMute == null)
            {
                // The new element gets only a value attribute, with no unit attribute like the
                // template's other elements carry.
                dieMute = new XElement("DieMute");
                // If the document has no ToolDefinition, the new element stays detached:
                // ShiftPoint is set on it but never reaches the saved file. The same happens to
                // the rebuilt Segments element below.
                doc.Descendants("ToolDefinition").FirstOrDefault()?.Add(dieMute);
            }
            // XAttribute formats a numeric value in culture-independent form, which matches
            // Import's InvariantCulture parse; 12.5 is written as "12.5" under any system locale.
            dieMute.SetAttributeValue("value", value.ShiftPoint.Value);
            // A null DownMoudleName removes the value attribute, because SetAttributeValue with
            // null deletes it, so Import reads the name back as null. A missing XSafe or
            // DateTimeCreated element likewise reads back as 0 or DateTime.MinValue.
            doc.Descendants("ToolName").FirstOrDefault()?.SetAttributeValue("value", value.DownMoudleName);
            // The '/' in this custom format is replaced by the current culture's date separator.
            // Import parses the text with Convert.ToDateTime, also under the current culture.
            doc.Descendants("DateTimeCreated").FirstOrDefault()?.SetAttributeValue("value", value.DateTimeCreated.ToString("yyyy/MM/dd HH:mm:ss"));
            // 删除已有的Segments元素（如果存在）
            doc.Descendants("Segments").FirstOrDefault()?.Remove();
            // Just before this, the first Segments element in document order is removed. In a new
            // template that is the one under IxdeliaData, so its default "Segement" entries are
            // dropped. Every save rebuilds the whole list from MoudleSegments rather than merging
            // with the old one. A null MoudleSegments leaves an empty Segments element.
            XElement segmentsElement = new XElement("Segments");
            // 添加新的Segment元素
            if (value.MoudleSegments != null)
            {
                // Entries are written in collection order and Import reads them in document order,
                // so the sequence survives a round trip.
                foreach (MoudleSegment segment in value.MoudleSegments)
                {
                    // Both flags start empty and stay empty for a Type outside the four cases
                    // below. Import then matches none of its flag pairs for that entry.
                    string has_left_str = "";
                    string has_right_str = "";
                    // Each SegmentType maps to a pair of lowercase flags; LEFT_SEGMENT, for
                    // example, gives HasLeftHeel "true" and HasRightHeel "false". Import compares
                    // these exact lowercase strings to reverse the mapping.
                    switch (segment.Type)
                    {
                        case SegmentType.NONE_SEGMENT:
                            has_left_str = "false";
                            has_right_str = "false";
                            break;
                        case SegmentType.LEFT_SEGMENT:
                            has_left_str = "true";
                            has_right_str = "false";
                            break;
                        case SegmentType.RIGHT_SEGMENT:

                            has_left_str = "false";
                            has_right_str = "true";
                            break;
                        case SegmentType.BOTH_SEGMENT:
                            has_left_str = "true";
                            has_right_str = "true";
                            break;

                    }

                    // Entries are named "Segment", the name Import searches for, and each has the
                    // same four children as the template entries.
                    XElement segmentElement = new XElement("Segment",
                        new XElement("HasLeftHeel", new XAttribute("unit", "Boolean"), new XAttribute("value", has_left_str)),
                        new XElement("HasRightHeel", new XAttribute("unit", "Boolean"), new XAttribute("value", has_right_str)),
                        new XElement("SegmentLength", new XAttribute("unit", "MilliMeter"), new XAttribute("value", segment.Length)),
                        new XElement("NrOfSegments", new XAttribute("unit", "NaturalNumber"), new XAttribute("value", segment.Count))
                    );
                    // Each entry goes into the detached Segments element, which is attached to
                    // ToolDefinition only after the loop finishes.
                    segmentsElement.Add(segmentElement);
                }
            }

            // 将新的Segments元素添加到ToolDefinition元素下
            doc.Descendants("ToolDefinition").FirstOrDefault()?.Add(segmentsElement);
            // 保存更改到文件
            doc.Save(path);
        }

        /// <summary>
        /// Loads the whole file before reading anything, so a missing file or malformed XML throws
        /// from XDocument.Load. A missing element falls back to a default, because Convert turns
        /// null into 0 or DateTime.MinValue. A value that is present but not a number throws
        /// FormatException out of this method.
        /// </summary>
        public DownMoudle Import(FileInfo path)
        {
            XDocument doc = XDocument.Load(path.FullName);
            // Properties not assigned below keep the values this new instance starts with.
            DownMoudle moudle = new DownMoudle();

            // 解析名称
            moudle.DownMoudleName = doc.Descendants("ToolName")?.FirstOrDefault()
                                       ?.Attribute("value")?.Value;
            // Height, VLength, image, template, radius and angle are read here but never written
            // by Export. They change only when the file itself carries other values.
            moudle.Height.Value = Convert.ToDouble(doc.Descendants("ToolHeight")?.FirstOrDefault()?.Attribute("value")?.Value, CultureInfo.InvariantCulture);
            moudle.VLength.Value = Convert.ToDouble(doc.Descendants("VOpening")?.FirstOrDefault()?.Attribute("value")?.Value, CultureInfo.InvariantCulture);
            // In a template-built file ImageStr becomes the four-letter text "null", not a null
            // reference.
            moudle.ImageStr = doc.Descendants("ToolImage")?.FirstOrDefault()
                                        ?.Attribute("value")?.Value;


            // Only the two template names below set ShapeType; any other value, or a missing
            // ToolTemplate, leaves ShapeType as the new instance had it.
            string SupportTypeStr = doc.Descendants("ToolTemplate")?.FirstOrDefault()?.Attribute("value")?.Value;
            switch (SupportTypeStr)
            {
                case "HemDieTemplate":
                    moudle.ShapeType = DieType.STANDARD_HEM_DIE;
                    break;
                case "VDieTemplate":
                    moudle.ShapeType = DieType.STANDARD_DIE;
                    break;
                default:
                    break;
            }


            // The value is parsed under the current culture, matching how Export formatted it.
            moudle.DateTimeCreated = Convert.ToDateTime(doc.Descendants("DateTimeCreated")?.FirstOrDefault()?.Attribute("value")?.Value);

            // 解析半径值
            moudle.Ra.Value = Convert.ToDouble(doc.Descendants("ToolRadius")?.FirstOrDefault()?.Attribute("value")?.Value, CultureInfo.InvariantCulture);

            // 解析角度值
            moudle.Angle.Value = Convert.ToDouble(doc.Descendants("ToolAngle")?.FirstOrDefault()?.Attribute("value")?.Value, CultureInfo.InvariantCulture);
            // XSafe and DieMute are the only scalar numbers Export writes, so they are the values
            // a save followed by a load carries over from the DownMoudle.
            moudle.SLength.Value = Convert.ToDouble(doc.Descendants("XSafe")?.FirstOrDefault()?.Attribute("value")?.Value, CultureInfo.InvariantCulture);
            // A file without a DieMute element loads ShiftPoint as 0.
            moudle.ShiftPoint.Value = Convert.ToDouble(doc.Descendants("DieMute")?.FirstOrDefault()?.Attribute("value")?.Value, CultureInfo.InvariantCulture);

            // Always a new, non-null collection, so a file with no Segment entries gives an empty
            // list rather than null.
            moudle.MoudleSegments = new ObservableCollection<MoudleSegment>();

            // 解析Segments
            var segments2 = doc.Descendants("Segment");
            // Kept across iterations. An entry whose flags match none of the four lowercase pairs,
            // such as "True", an empty string or a missing element, reuses the previous entry's
            // type. The first such entry gets NONE_SEGMENT.
            SegmentType type = SegmentType.NONE_SEGMENT;
            // Descendants finds Segment elements at any depth, so entries under more than one
            // Segments element are all loaded, in document order.
            foreach (var segment in segments2)
            {
                string length = segment.Element("SegmentLength")?.Attribute("value")?.Value;
                string hasLeftHeel = segment.Element("HasLeftHeel")?.Attribute("value")?.Value;
                string hasRightHeel = segment.Element("HasRightHeel")?.Attribute("value")?.Value;

                // The comparisons are case-sensitive; HasLeftHeel "false" with HasRightHeel
                // "true", for example, gives RIGHT_SEGMENT.
                if (hasLeftHeel == "false" && hasRightHeel == "false")
                {
                    type = SegmentType.NONE_SEGMENT;
                }

                else if (hasLeftHeel == "false" && hasRightHeel == "true")
                {
                    type = SegmentType.RIGHT_SEGMENT;
                }

                else if (hasLeftHeel == "true" && hasRightHeel == "false")
                {
                    type = SegmentType.LEFT_SEGMENT;
                }

                else if (hasLeftHeel == "true" && hasRightHeel == "true")
                {
                    type = SegmentType.BOTH_SEGMENT;
                }
                // A missing NrOfSegments gives a count of 0. Decimal text such as "2.0" makes
                // Convert.ToInt32 throw FormatException.
                string count = segment.Element("NrOfSegments")?.Attribute("value")?.Value;

                // Length is parsed with InvariantCulture, while the count uses the current
                // culture; a missing SegmentLength gives length 0.
                MoudleSegment item = new MoudleSegment(Convert.ToDouble(length, CultureInfo.InvariantCulture), type, Convert.ToInt32(count));

                moudle.MoudleSegments.Add(item);
            }

            // The file is only read; Import never writes anything back to it.
            return moudle;
        }
    }
}
