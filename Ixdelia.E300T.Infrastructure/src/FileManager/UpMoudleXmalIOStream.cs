/*
 * Exports an UpMoudle to a tool XML file and imports one back from such a file. Export loads the
 * target file if it exists, or otherwise builds a fixed template document. It then overwrites the
 * tool name and creation time, drops the first Segments element, and appends a newly built
 * Segments list under ToolDefinition before saving. Import reads the name, height, image, template
 * kind, creation time, radius, angle and every Segment element, each value taken from the first
 * element of that name anywhere in the document. Export writes only the name, time and segments,
 * so the other values Import reads come from the template or from what the existing file already
 * held.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Ixdelia.E300T.Infrastructure.FileManager
{
    /// <summary>
    /// Holds no fields; each call loads and works on its own XDocument.
    /// </summary>
    public class UpMoudleXmalIOStream : IOutInStream<UpMoudle>
    {
        /// <summary>
        /// Overwrites the file at path. An existing file keeps all its content except the tool
        /// name, the creation time and the first Segments element, which are replaced.
        /// </summary>
        public void Export(UpMoudle value, string path)
        {
            // The template below is built only when path does not exist. Its height, radius,
            // angle, image and template values are what Import later reads back from a newly
            // created file. Its DateTimeCreated, taken from DateTime.Now, is overwritten below by
            // value.DateTimeCreated. Its own Segments block sits directly under the root, next to
            // ToolDefinition rather than inside it.
            XDocument xmlDocument = null;
            //判断文件是否存在
            if (File.Exists(path))
            {
                xmlDocument = XDocument.Load(path);
            }
            else
            {
                //这里为文件的最原始模板
                xmlDocument = new XDocument(
                  new XDeclaration("1.0", "utf-8", null),
                  new XElement("IxdeliaData",
                    new XElement("ToolDefinition",
                        new XElement("DateTimeCreated",
                            new XAttribute("unit", "Text"),
                            new XAttribute("value", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"))),
                        new XElement("Version",
                                    new XAttribute("unit", "Text"),
                                    new XAttribute("value", "1.0")),
                        new XElement("ToolName",
                                    new XAttribute("unit", "Text"),
                                    new XAttribute("value", "Standard")),
                        new XElement("ToolDescription",
                                    new XAttribute("unit", "Text"),
                                    new XAttribute("value", "VDieTemplate")),
                        new XElement("ToolType",
                                    new XAttribute("unit", "Enumeration"),
                                    new XAttribute("value", "Die")),
                        new XElement("ToolTemplate",
                                    new XAttribute("unit", "Enumeration"),
                                    new XAttribute("value", "VDieTemplate")),
                        new XElement("ToolResistance",
                                    new XAttribute("unit", "空"),
                                    new XAttribute("value", "空")),
                        new XElement("ToolHeight",
                                    new XAttribute("unit", "MilliMeter"),
                                    new XAttribute("value", "120")),
                        new XElement("ToolPartID",
                                    new XAttribute("unit", "NaturalNumber"),
                                    new XAttribute("value", "1")),
                        new XElement("ToolCrossSection",
                                    new XAttribute("unit", "Outline"),
                                    new XAttribute("value", "9-50 120 -50 0 false -50 0 50 0 false 50 0 50 120 false 50 120 6.43481 120 false 6.43481 120 5.70346 119.682 true false 6.43481 119 5.70346 119.682 0 113.566 false 0 113.566 -5.70346 119.682 false -5.70346 119.682 -6.43481 119.682 true false -6.43481 119 -6.43481 120 -50 120 false")),
                        new XElement("ToolSupportType",
                                    new XAttribute("unit", "Enumeration"),
                                    new XAttribute("value", "Shoulder")),
                        new XElement("ToolImage",
                                    new XAttribute("unit", "Text"),
                                    new XAttribute("value", "null")),
                        new XElement("VersionCreated",
                                    new XAttribute("unit", "Text"),
                                    new XAttribute("value", "")),
                        new XElement("VersionLastEdit",
                                    new XAttribute("unit", "Text"),
                                    new XAttribute("value", "")),
                        new XElement("ToolPreference",
                                    new XAttribute("unit", "Enumeration"),
                                    new XAttribute("value", "Regular")),
                        new XElement("MachineMountPoint",
                                    new XAttribute("unit", "Position"),
                                    new XAttribute("value", "-10 0 0 0 0 1 0")),
                        new XElement("MachineMountPointTurned",
                                    new XAttribute("unit", "Position"),
                                    new XAttribute("value", "10 0 0 0 0 1 0")),
                        new XElement("ToolDefinitionPart",
                                    new XElement("ToolPartID",
                                      new XAttribute("unit", "NaturalNumber"),
                                      new XAttribute("value", "0")),
                                    new XElement("ToolCrossSection",
                                      new XAttribute("unit", "Outline"),
                                      new XAttribute("value", "9-50 120 -50 0 false -50 0 50 0 false 50 0 50 120 false 50 120 6.43481 120 false 6.43481 120 5.70346 119.682 true false 6.43481 119 5.70346 119.682 0 113.566 false 0 113.566 -5.70346 119.682 false -5.70346 119.682 -6.43481 119.682 true false -6.43481 119 -6.43481 120 -50 120 false")),
                                    new XElement("RadiusToolFeature",
                                      new XElement("ToolRadius",
                                        new XAttribute("unit", "MilliMeter"),
                                        new XAttribute("value", "1")),
                                      new XElement("ToolFeaturePosition",
                                        new XAttribute("unit", "Position"),
                                        new XAttribute("value", "0 - 99  0 0 0 1 180")),
                                      new XElement("ToolFeatureID",
                                        new XAttribute("unit", "NaturalNumber"),
                                        new XAttribute("value", "0"))),
                                    new XElement("PunchAirBendToolFeatureGroup",
                                      new XElement("ToolFeatureGroupPosition",
                                        new XAttribute("unit", "Position"),
                                        new XAttribute("value", "0 -100 0 0 0 1 180")),
                                      new XElement("ToolFeatureReference",
                                        new XAttribute("unit", "NaturalNumber"),
                                        new XAttribute("value", "0")),
                                      new XElement("ToolAngle",
                                        new XAttribute("unit", "Degrees"),
                                        new XAttribute("value", "0")),
                                      new XElement("ToolResistance",
                                        new XAttribute("unit", "KiloNewtonPerMm"),
                                        new XAttribute("value", "0"))
                                     )),
                        new XElement("DefalutAdapterName",
                                    new XAttribute("unit", "Text"),
                                    new XAttribute("value", "空")),
                        new XElement("XSafe",
                                    new XAttribute("unit", "MilliMetter"),
                                    new XAttribute("value", "4")),
                        new XElement("XSafeOffset",
                                    new XAttribute("unit", "MilliMetter"),
                                    new XAttribute("value", "4")),
                        new XElement("XSafeTurened",
                                    new XAttribute("unit", "MilliMetter"),
                                    new XAttribute("value", "10.5"))),
                   new XElement("Segments",
                        new XElement("Segement",
                            new XElement("HasLeftHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("HasRightHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("SegmentLength",
                                        new XAttribute("unit", "MilliMeter"),
                                        new XAttribute("value", "0")),
                            new XElement("NrOfSegments",
                                        new XAttribute("unit", "NaturalNumber"),
                                        new XAttribute("value", "2"))),
                        new XElement("Segement",
                            new XElement("HasLeftHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("HasRightHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("SegmentLength",
                                        new XAttribute("unit", "MilliMeter"),
                                        new XAttribute("value", "20")),
                            new XElement("NrOfSegments",
                                        new XAttribute("unit", "NaturalNumber"),
                                        new XAttribute("value", "2"))),
                        new XElement("Segement",
                            new XElement("HasLeftHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("HasRightHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("SegmentLength",
                                        new XAttribute("unit", "MilliMeter"),
                                        new XAttribute("value", "25")),
                            new XElement("NrOfSegments",
                                        new XAttribute("unit", "NaturalNumber"),
                                        new XAttribute("value", "2"))),
                        new XElement("Segement",
                            new XElement("HasLeftHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("HasRightHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("SegmentLength",
                                        new XAttribute("unit", "MilliMeter"),
                                        new XAttribute("value", "30")),
                            new XElement("NrOfSegments",
                                        new XAttribute("unit", "NaturalNumber"),
                                        new XAttribute("value", "2"))),
                        new XElement("Segement",
                            new XElement("HasLeftHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("HasRightHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", "false")),
                            new XElement("SegmentLength",
                                        new XAttribute("unit", "MilliMeter"),
                                        new XAttribute("value", "35")),
                            new XElement("NrOfSegments",
                                        new XAttribute("unit", "NaturalNumber"),
                                        new XAttribute("value", "2"))))));
            }
            //存入导出的文件
            //存入文件名称
            xmlDocument.Descendants("ToolName").FirstOrDefault()?.SetAttributeValue("value", value.UpMoudleName);
            //存入创建时间
            xmlDocument.Descendants("DateTimeCreated").FirstOrDefault()?.SetAttributeValue("value", value.DateTimeCreated.ToString("yyyy/MM/dd HH:mm:ss"));
            //存入凸模分段
            xmlDocument.Descendants("Segments").FirstOrDefault()?.Remove();
            // The first Segments element in document order has just been removed. For a new file
            // that is the template's root-level block. For a file this method exported earlier it
            // is the block placed inside ToolDefinition, so exporting again replaces the segments
            // rather than adding a second list.
            XElement xElement = new XElement("Segments");
            // A null or empty MoudleSegments still produces an empty Segments element, so any
            // earlier segments are cleared rather than kept.
            if (value.MoudleSegments?.Count > 0)
            {
                foreach (var data in value.MoudleSegments)
                {
                    var heel = "";
                    var hebRigh = "";
                    // Each SegmentType maps to a HasLeftHeel/HasRightHeel pair. A type not listed
                    // here leaves both as empty strings, which match none of the four cases in
                    // Import.
                    switch (data.Type)
                    {
                        case SegmentType.NONE_SEGMENT:
                            heel = "false";
                            hebRigh = "false";
                            break;
                        case SegmentType.LEFT_SEGMENT:
                            heel = "true";
                            hebRigh = "false";
                            break;
                        case SegmentType.RIGHT_SEGMENT:
                            heel = "false";
                            hebRigh = "true";
                            break;
                        case SegmentType.BOTH_SEGMENT:
                            heel = "true";
                            hebRigh = "true";
                            break;
                    }
                    // Import searches for elements named Segment, so these are the entries it
                    // reads back. XAttribute writes the double Length and int Count through
                    // XmlConvert, independent of the current culture, which matches the
                    // InvariantCulture parse of SegmentLength in Import.
                    XElement element = new XElement("Segment",
                        new XElement("HasLeftHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", heel)),
                        new XElement("HasRightHeel",
                                        new XAttribute("unit", "Boolean"),
                                        new XAttribute("value", hebRigh)),
                        new XElement("SegmentLength",
                                        new XAttribute("unit", "MilliMeter"),
                                        new XAttribute("value", data.Length)),
                        new XElement("NrOfSegments",
                                        new XAttribute("unit", "NaturalNumber"),
                                        new XAttribute("value", data.Count)));
                    xElement.Add(element);
                }
            }
            // The new block goes inside ToolDefinition, not beside it as in the template. If the
            // document has no ToolDefinition, the ?. skips the add and the file is saved without
            // segments.
            xmlDocument.Descendants("ToolDefinition").FirstOrDefault()?.Add(xElement);

            // Save writes the whole document back to path; its IO exceptions reach the caller
            // uncaught.
            xmlDocument.Save(path);
        }

        /// <summary>
        /// Builds a new UpMoudle from the file. Each value comes from the first element of that
        /// name anywhere in the document, so nested elements such as ToolRadius inside
        /// RadiusToolFeature are found without naming their parents.
        /// </summary>
        public UpMoudle Import(FileInfo path)
        {
            // Load throws if the file is missing or is not well-formed XML; nothing here catches
            // it.
            XDocument xmlDocument = XDocument.Load(path.FullName);
            UpMoudle model = new UpMoudle();
            // A missing element makes the ?. chain yield null. An element that exists without a
            // value attribute makes .Value throw NullReferenceException.
            model.UpMoudleName = xmlDocument.Descendants("ToolName").FirstOrDefault()?.Attribute("value").Value;
            model.Height.Value = Convert.ToDouble(xmlDocument.Descendants("ToolHeight").FirstOrDefault()?.Attribute("value").Value, CultureInfo.InvariantCulture);
            // The template stores the literal text "null" here, so a newly created file gives
            // ImageStr that four-letter string, not a null reference.
            model.ImageStr = xmlDocument.Descendants("ToolImage").FirstOrDefault()?.Attribute("value").Value;
            // Only three template names are recognized. Any other value, including the
            // VDieTemplate that a newly created file holds, leaves ShapeType unassigned here.
            string moduleType = xmlDocument.Descendants("ToolTemplate").FirstOrDefault()?.Attribute("value").Value;
            switch (moduleType)
            {
                case "StandardPunchTemplate":
                    model.ShapeType = PunchType.STANDARD_PUNCH;
                    break;
                case "HemPunchTemplate":
                    model.ShapeType = PunchType.STANDARD_HEM_PUNCH;
                    break;
                case "StandardPlusHemPunchTemplate":
                    model.ShapeType = PunchType.STANDARD_AIR_HEM_PUNCH;
                    break;
                default:
                    break;
            }
            // Unlike the numeric reads, this parses with the current culture. Export writes
            // yyyy/MM/dd HH:mm:ss, where / stands for the current culture's date separator, and
            // fractions of a second are lost on the way through the file. A missing element gives
            // DateTime.MinValue.
            model.DateTimeCreated = Convert.ToDateTime(xmlDocument.Descendants("DateTimeCreated").FirstOrDefault()?.Attribute("value").Value);
            // These are the first ToolRadius and ToolAngle elements anywhere in the document. In
            // the template they sit under RadiusToolFeature and PunchAirBendToolFeatureGroup,
            // giving 1 and 0.
            model.Ra.Value = Convert.ToDouble(xmlDocument.Descendants("ToolRadius").FirstOrDefault()?.Attribute("value").Value, CultureInfo.InvariantCulture);
            model.Angle.Value = Convert.ToDouble(xmlDocument.Descendants("ToolAngle").FirstOrDefault()?.Attribute("value").Value, CultureInfo.InvariantCulture);
            // Always a fresh collection, so a file without Segment elements yields an empty list,
            // not null.
            model.MoudleSegments = new ObservableCollection<MoudleSegment>();
            // Descendants finds Segment elements at any depth, including inside ToolDefinition
            // where Export writes them.
            var segmentData = xmlDocument.Descendants("Segment");
            // type is declared outside the loop. A segment whose heel values match none of the
            // four pairs keeps the previous segment's type, or NONE_SEGMENT if it is the first.
            SegmentType type = SegmentType.NONE_SEGMENT;
            foreach (var data in segmentData)
            {
                string length = data.Element("SegmentLength")?.Attribute("value").Value;
                string leftHeel = data.Element("HasLeftHeel")?.Attribute("value").Value;
                string rightHeel = data.Element("HasRightHeel")?.Attribute("value").Value;
                // The comparison is exact and case-sensitive, so "True" or "FALSE" matches no
                // branch.
                if (leftHeel == "false" && rightHeel == "false")
                {
                    type = SegmentType.NONE_SEGMENT;
                }
                else if (leftHeel == "false" && rightHeel == "true")
                {
                    type = SegmentType.RIGHT_SEGMENT;
                }
                else if (leftHeel == "true" && rightHeel == "false")
                {
                    type = SegmentType.LEFT_SEGMENT;
                }
                else if (leftHeel == "true" && rightHeel == "true")
                {
                    type = SegmentType.BOTH_SEGMENT;
                }
                // NrOfSegments is parsed with the current culture. A missing element gives null,
                // which Convert.ToInt32 turns into 0, while non-numeric text throws
                // FormatException; a missing SegmentLength likewise becomes 0.
                string count = data.Element("NrOfSegments")?.Attribute("value").Value;
                // Constructor arguments are length, heel type and count, in that order.
                MoudleSegment segment = new MoudleSegment(Convert.ToDouble(length, CultureInfo.InvariantCulture), type, Convert.ToInt32(count));
                model.MoudleSegments.Add(segment);
            }
            return model;
        }
    }
}
