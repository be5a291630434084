/*
 * Builds a SCORM manifest from a course info file and a course metadata file, and reads such
 * manifests back into course, chapter and learning-object records. On the write path,
 * createImsmanifestXml loads the manifest file as a template, appends metadata, organizations and
 * resources to its root in that order, and saves it over the same path. The read path takes an
 * XmlDocument and the namespace manager from parseImsmanifestXMLNamespace, whose "ns" and "lom"
 * prefixes its XPath queries rely on. Extra LOM fields travel as "Key:value" strings inside
 * description elements, and getDataFromLom splits them back out. Missing values on read fall back
 * to fixed defaults, the current user from CONSTANT, or id lookups through dBASE_DATA.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.IO;
using Reloader.Model;
using Reloader.DAL;
using CommonLib;

namespace Reloader.Common
{
    /// <summary>
    /// Holds no instance state. Every member is static, and the readers take the current user,
    /// selected course and specialty from CONSTANT, so results depend on what was set there before
    /// the call.
    /// </summary>
    public class ImsManifestHelper
    {
        /// <summary>
        /// ImsmanifestXml is both the template that is read and the file that is overwritten. Only
        /// the first CoursePackageData row of courseInfoFile is used. courseMetaData is parsed
        /// three times: once as raw XML for the organization tree, and twice as tables for the
        /// resource rows and their LOM data.
        /// </summary>
        public static void createImsmanifestXml(String courseInfoFile, String courseMetaData, string ImsmanifestXml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the template
            // refers to.
            doc.XmlResolver = null;
            doc.Load(ImsmanifestXml);
            DataTable dtCourseData = XmlHelper.ConvertXmlToTable(XmlHelper.loadXml(courseInfoFile), "/DataPackage/Datas/CoursePackageData");
            // These three calls decide the order of the new children under the root: metadata,
            // then organizations, then resources, all after whatever the template already holds.
            createMetadata(doc, dtCourseData);
            createOrganizations(doc, courseMetaData);
            // Learning-object folders are expected under a SCOs folder beside the manifest. For
            // example, a manifest at C:\pkg\imsmanifest.xml gives C:\pkg\SCOs, and each row's
            // LoFolderName is resolved below it.
            string srcLosFolder = Path.Combine(Path.GetDirectoryName(ImsmanifestXml), "SCOs");
            // Resources rows supply LoIdentifier, LoFolderName and LoStartFile.
            // LearningObjectDatas rows hold each unit's LOM fields and are matched to a resource
            // by their Identifier column.
            DataTable dtLo = XmlHelper.ConvertXmlToTable(XmlHelper.loadXml(courseMetaData), "/manifest/Resources");
            DataTable dtLoData = XmlHelper.ConvertXmlToTable(XmlHelper.loadXml(courseMetaData), "/manifest/LearningObjectDatas");
            createResources(doc, dtLo, dtLoData, srcLosFolder);
            // Nothing is written back unless every earlier step returned normally. This includes
            // createResources, which passes its failures on, so a manifest with a partial or
            // missing resources block is not saved.
            doc.Save(ImsmanifestXml);
        }

        /// <summary>
        /// Reads only dt.Rows[0], so an empty table makes the first Rows[0] throw
        /// IndexOutOfRangeException, and a missing column throws from the indexer. The result is
        /// metadata &gt; schema, schemaversion, lom &gt; general, lifeCycle, technical.
        /// </summary>
        private static void createMetadata(XmlDocument doc, DataTable dt)
        {
            // Elements of the manifest itself use CONSTANT.manifstXmlns. LOM elements use
            // CONSTANT.lomXmlns with the prefix "imsmd".
            XmlElement metadataXe = doc.CreateElement("metadata", CONSTANT.manifstXmlns);
            XmlElement schemaXe = doc.CreateElement("schema", CONSTANT.manifstXmlns);
            schemaXe.InnerText = "ADL SCORM";
            XmlElement schemaversionXe = doc.CreateElement("schemaversion", CONSTANT.manifstXmlns);
            schemaversionXe.InnerText = "2004 3rd Edition";
            // The "imsmd" prefix must stay. The readers find LOM nodes by qualified name such as
            // "imsmd:title", so another prefix would make them fall back to defaults.
            XmlElement lomXe = doc.CreateElement("imsmd", "lom", CONSTANT.lomXmlns);
            XmlElement generalXe = doc.CreateElement("imsmd", "general", CONSTANT.lomXmlns);
            XmlElement titleXe = doc.CreateElement("imsmd", "title", CONSTANT.lomXmlns);
            titleXe.AppendChild(createStringXe(doc, dt.Rows[0]["Title"].ToString(), CONSTANT.lomXmlns));

            // Built by hand rather than with createStringXe, but the result has the same shape:
            // keyword holding one imsmd:string.
            XmlElement keywordXe = doc.CreateElement("imsmd", "keyword", CONSTANT.lomXmlns);
            XmlElement imsmdstringXe = doc.CreateElement("imsmd", "string", CONSTANT.lomXmlns);
            imsmdstringXe.InnerText = dt.Rows[0]["Keyword"].ToString();
            keywordXe.AppendChild(imsmdstringXe);
            // Each extra course field becomes one imsmd:string of the form "Key:value".
            // getImsmanifestCourseInfo looks values up by the text before the first colon, so
            // these key spellings must match the keys it asks for. SpecialtyType and Specialty are
            // written but getImsmanifestCourseInfo does not look them up.
            XmlElement descriptionXe = doc.CreateElement("imsmd", "description", CONSTANT.lomXmlns);
            descriptionXe.AppendChild(createStringXe(doc, "Description:" + dt.Rows[0]["Description"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "SpecialtyType:" + dt.Rows[0]["SpecialtyType"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "Specialty:" + dt.Rows[0]["Specialty"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "Course:" + dt.Rows[0]["Course"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "Region:" + dt.Rows[0]["Region"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "EducationLevels:" + dt.Rows[0]["EducationLevels"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "TypeOfSchool:" + dt.Rows[0]["TypeOfSchool"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "Context:" + dt.Rows[0]["Context"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "IntendedEndUserRole:" + dt.Rows[0]["IntendedEndUserRole"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "CopyrightAndOtherRestrictions:" + dt.Rows[0]["CopyrightAndOtherRestrictions"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "Requirement:" + dt.Rows[0]["Requirement"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "Contribute:" + dt.Rows[0]["Contribute"].ToString(), CONSTANT.lomXmlns));
            descriptionXe.AppendChild(createStringXe(doc, "Language:" + dt.Rows[0]["Language"].ToString(), CONSTANT.lomXmlns));

            generalXe.AppendChild(titleXe);
            generalXe.AppendChild(keywordXe);
            generalXe.AppendChild(descriptionXe);
            // The Entity value goes into lifeCycle/contribute/entity. The course reader takes this
            // entity's InnerText for CONTRIBUTOR_UNIT.
            XmlElement lifeCycleXe = doc.CreateElement("imsmd", "lifeCycle", CONSTANT.lomXmlns);
            XmlElement lifeCycleContributeXe = doc.CreateElement("imsmd", "contribute", CONSTANT.lomXmlns);
            XmlElement lifeCycleEntityXe = doc.CreateElement("imsmd", "entity", CONSTANT.lomXmlns);
            lifeCycleEntityXe.InnerText = dt.Rows[0]["Entity"].ToString();
            lifeCycleContributeXe.AppendChild(lifeCycleEntityXe);
            lifeCycleXe.AppendChild(lifeCycleContributeXe);
            // otherPlatformRequirements gets exactly one imsmd:string child, because the readers
            // take its ChildNodes[0].
            XmlElement technicalXe = doc.CreateElement("imsmd", "technical", CONSTANT.lomXmlns);
            XmlElement otherPlatformRequirementsXe = doc.CreateElement("imsmd", "otherPlatformRequirements", CONSTANT.lomXmlns);
            otherPlatformRequirementsXe.AppendChild(createStringXe(doc, dt.Rows[0]["OtherPlatformRequirements"].ToString(), CONSTANT.lomXmlns));
            technicalXe.AppendChild(otherPlatformRequirementsXe);


            lomXe.AppendChild(generalXe);
            lomXe.AppendChild(lifeCycleXe);
            lomXe.AppendChild(technicalXe);

            metadataXe.AppendChild(schemaXe);
            metadataXe.AppendChild(schemaversionXe);
            metadataXe.AppendChild(lomXe);
            // Appended at the end of the root, so it follows any children the template already
            // had.
            doc.DocumentElement.AppendChild(metadataXe);
        }

        /// <summary>
        /// Only the first Organization in the metadata file is used. A missing Title or Identifier
        /// makes SelectSingleNode return null, and reading its InnerText then throws
        /// NullReferenceException.
        /// </summary>
        private static void createOrganizations(XmlDocument doc, string courseMetaData)
        {

            XmlDocument metadata = new XmlDocument();
            metadata.XmlResolver = null;
            metadata.Load(courseMetaData);
            XmlNode NodeTitle = metadata.SelectSingleNode("/manifest/Organizations/Organization/Title");
            XmlNode NodeIdentifier = metadata.SelectSingleNode("/manifest/Organizations/Organization/Identifier");
            XmlNodeList xdItems = metadata.SelectNodes("/manifest/Organizations/Organization/items/item");
            string orgIdentifier = NodeIdentifier.InnerText;
            // Normalizes the identifier by removing any "ORG-" prefix and every hyphen, then
            // uppercasing. For example, "ORG-1a-2b" becomes "1a2b", then "1A2B", then "ORG-1A2B".
            // The removal is case-sensitive, so a lowercase "org-" is treated as ordinary text.
            orgIdentifier = "ORG-" + orgIdentifier.Replace("ORG-", "").Replace("-", "").ToUpper();


            XmlElement organizationsXe = doc.CreateElement("organizations", CONSTANT.manifstXmlns);
            // The organizations element names this single organization as its default by giving
            // the same identifier.
            organizationsXe.SetAttribute("default", orgIdentifier);
            XmlElement organizationXe = doc.CreateElement("organization", CONSTANT.manifstXmlns);
            organizationXe.SetAttribute("identifier", orgIdentifier);
            organizationXe.SetAttribute("structure", "hierarchical");
            XmlElement titleXe = doc.CreateElement("title", CONSTANT.manifstXmlns);
            titleXe.InnerText = NodeTitle.InnerText;
            organizationXe.AppendChild(titleXe);
            // Items are appended after the title, so each organization and item has title as its
            // first child. The readers' ChildNodes[0] and "count minus one" logic rely on this.
            addXmlItem(doc, xdItems, organizationXe);
            organizationsXe.AppendChild(organizationXe);
            doc.DocumentElement.AppendChild(organizationsXe);
        }

        /// <summary>
        /// Copies a tree of items into manifest item elements, in source order. Each source item
        /// must have lowercase title, identifier, identifierref and items children. If any is
        /// missing, the InnerText or HasChildNodes call on the null node throws. Nested items are
        /// handled by recursion on the items child.
        /// </summary>
        private static void addXmlItem(XmlDocument doc, XmlNodeList xdItems, XmlElement xeItemParent)
        {
            int cou = xdItems.Count;
            for (int i = 0; i < cou; i++)
            {
                XmlNode xd = xdItems[i];
                XmlNode titleNode = xd.SelectSingleNode("title");
                XmlNode identifierNode = xd.SelectSingleNode("identifier");
                XmlNode identifierrefNode = xd.SelectSingleNode("identifierref");
                XmlNode itemsNode = xd.SelectSingleNode("items");

                string ophylocalidentifier = identifierNode.InnerText;
                // Same normalization pattern as the organization id, with "ITEM-". For example,
                // "ITEM-x-1" becomes "ITEM-X1".
                ophylocalidentifier = "ITEM-" + ophylocalidentifier.Replace("ITEM-", "").Replace("-", "").ToUpper();
                string opidentifierref = identifierrefNode.InnerText;
                // Uses the same "RES-" normalization as createResources applies to LoIdentifier,
                // so an item that names a unit points at that unit's resource identifier.
                opidentifierref = "RES-" + opidentifierref.Replace("RES-", "").Replace("-", "").ToUpper();

                XmlElement itemXe = doc.CreateElement("item", CONSTANT.manifstXmlns);
                itemXe.SetAttribute("identifier", ophylocalidentifier);
                itemXe.SetAttribute("isvisible", "true");
                // The test uses the raw text, not the normalized one. An empty identifierref would
                // normalize to "RES-", and this check keeps that from being written, so the item
                // has no identifierref attribute.
                if (identifierrefNode.InnerText != "")
                {
                    itemXe.SetAttribute("identifierref", opidentifierref);
                }

                XmlElement titleXe = doc.CreateElement("title", CONSTANT.manifstXmlns);
                titleXe.InnerText = titleNode.InnerText;
                itemXe.AppendChild(titleXe);
                // The children of the nested items node are treated as items themselves, so each
                // level of nesting in the source becomes a level of item elements here.
                if (itemsNode.HasChildNodes)
                {

                    addXmlItem(doc, itemsNode.ChildNodes, itemXe);

                }
                // The item is attached after its own children are built, so document order follows
                // source order at every level.
                xeItemParent.AppendChild(itemXe);
            }
        }


        /// <summary>
        /// Builds one resource per row of dtLo, with LOM metadata taken from the dtLoData row whose
        /// Identifier equals LoIdentifier, followed by a file entry for every file under that
        /// unit's folder. Any exception is passed on to the caller, so the resources element is
        /// only appended when every row succeeds.
        /// </summary>
        private static void createResources(XmlDocument doc, DataTable dtLo, DataTable dtLoData, string LosFolder)
        {
            try
            {
                // Used only for ConvertM2T, which turns a whole number of minutes into the text
                // written into the duration elements.
                LibBase bll = new LibBase();
                XmlElement resourcesXc = doc.CreateElement("resources", CONSTANT.manifstXmlns);
                // A Resources table with no rows still produces an empty resources element, which
                // is appended.
                for (int i = 0; i < dtLo.Rows.Count; i++)
                {
                    XmlElement resourceXe = doc.CreateElement("resource", CONSTANT.manifstXmlns);
                    string opresidentifier = dtLo.Rows[i]["LoIdentifier"].ToString();
                    // Must stay identical to the identifierref normalization in addXmlItem.
                    // Otherwise item references no longer match resource identifiers.
                    opresidentifier = "RES-" + opresidentifier.Replace("RES-", "").Replace("-", "").ToUpper();

                    resourceXe.SetAttribute("identifier", opresidentifier);
                    // The attribute is created with the adlcp prefix and namespace.
                    // getImsmanifestLearningObject finds it by the qualified name
                    // "adlcp:scormType".
                    resourceXe.Attributes.Append(doc.CreateAttribute("adlcp", "scormType", "http://www.adlnet.org/xsd/adlcp_v1p3")).Value = "sco";
                    resourceXe.SetAttribute("type", "webcontent");
                    // For example, LoFolderName "lo1" and LoStartFile "index.html" give
                    // "SCOs/lo1/index.html". The folder part must match the folder the file list
                    // below is read from.
                    resourceXe.SetAttribute("href", "SCOs/" + dtLo.Rows[i]["LoFolderName"].ToString() + "/" + dtLo.Rows[i]["LoStartFile"].ToString());

                    XmlElement metadataXe = doc.CreateElement("metadata", CONSTANT.manifstXmlns);

                    // Single quotes are doubled so the identifier can sit inside a DataTable
                    // filter string literal. If no row matches, drs is empty and drs[0] throws,
                    // which is then passed on by the catch below.
                    DataRow[] drs = dtLoData.Select("Identifier='" + dtLo.Rows[i]["LoIdentifier"].ToString().Replace("'", "''") + "'");
                    XmlElement lomXe = doc.CreateElement("imsmd", "lom", CONSTANT.lomXmlns);
                    XmlElement generalXe = doc.CreateElement("imsmd", "general", CONSTANT.lomXmlns);
                    XmlElement titleXe = doc.CreateElement("imsmd", "title", CONSTANT.lomXmlns);
                    // If several LearningObjectDatas rows share the Identifier, only the first
                    // match is used.
                    titleXe.AppendChild(createStringXe(doc, drs[0]["Title"].ToString(), CONSTANT.lomXmlns));
                    XmlElement keywordXe = doc.CreateElement("imsmd", "keyword", CONSTANT.lomXmlns);
                    XmlElement imsmdstringXe = doc.CreateElement("imsmd", "string", CONSTANT.lomXmlns);
                    imsmdstringXe.InnerText = drs[0]["Keyword"].ToString();
                    keywordXe.AppendChild(imsmdstringXe);
                    // Coverage is written as its own element in general, not as a "Coverage:"
                    // entry in description.
                    XmlElement coverageXe = doc.CreateElement("imsmd", "coverage", CONSTANT.lomXmlns);
                    XmlElement imsmdCoveragestringXe = doc.CreateElement("imsmd", "string", CONSTANT.lomXmlns);
                    imsmdCoveragestringXe.InnerText = drs[0]["Coverage"].ToString();
                    coverageXe.AppendChild(imsmdCoveragestringXe);

                    // Unit-level fields use the same "Key:value" packing as the course level. They
                    // add interactivity, resource type, difficulty and date entries that the
                    // course block does not have.
                    XmlElement descriptionXe = doc.CreateElement("imsmd", "description", CONSTANT.lomXmlns);
                    descriptionXe.AppendChild(createStringXe(doc, "Description:" + drs[0]["Description"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "SpecialtyType:" + drs[0]["SpecialtyType"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Specialty:" + drs[0]["Specialty"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Requirement:" + drs[0]["Requirement"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "InteractivityType:" + drs[0]["InteractivityType"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "LearningResourceType:" + drs[0]["LearningResourceType"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "InteractivityLevel:" + drs[0]["InteractivityLevel"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Context:" + drs[0]["Context"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Difficulty:" + drs[0]["Difficulty"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "IntendedEndUserRole:" + drs[0]["IntendedEndUserRole"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "CopyrightAndOtherRestrictions:" + drs[0]["CopyrightAndOtherRestrictions"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Region:" + drs[0]["Region"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "TypeOfSchool:" + drs[0]["TypeOfSchool"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "EducationLevels:" + drs[0]["EducationLevels"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Course:" + drs[0]["Course"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Contribute:" + drs[0]["Contribute"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Language:" + drs[0]["Language"].ToString(), CONSTANT.lomXmlns));
                    descriptionXe.AppendChild(createStringXe(doc, "Date:" + drs[0]["Date"].ToString(), CONSTANT.lomXmlns));
                    generalXe.AppendChild(titleXe);
                    generalXe.AppendChild(keywordXe);
                    generalXe.AppendChild(descriptionXe);



                    XmlElement educationalXe = doc.CreateElement("imsmd", "educational", CONSTANT.lomXmlns);
                    XmlElement typicalLearningTimeXe = doc.CreateElement("imsmd", "typicalLearningTime", CONSTANT.lomXmlns);
                    XmlElement durationXe = doc.CreateElement("imsmd", "duration", CONSTANT.lomXmlns);
                    // Rules for the minutes value: empty stays empty, a whole number is converted
                    // by ConvertM2T, and anything else becomes empty. For example, "45" becomes
                    // ConvertM2T(45), and "1.5" or "abc" become "". When the value is empty,
                    // typicalLearningTime is still appended but has no duration child, and the
                    // reader then reports 0.
                    string minu = drs[0]["TypicalLearningTime"].ToString();
                    if (minu != "")
                    {
                        // isIntValue and int.Parse both parse as Int32, so a value that passes the
                        // check does not throw here.
                        if (isIntValue(minu))
                        {
                            minu = bll.ConvertM2T(int.Parse(minu));
                        }
                        else
                        {
                            minu = "";
                        }
                    }


                    durationXe.InnerText = minu;
                    if (minu != "")
                    {
                        typicalLearningTimeXe.AppendChild(durationXe);
                    }
                    educationalXe.AppendChild(typicalLearningTimeXe);


                    // Same entity layout as the course level. The unit reader requires the entity
                    // to have child nodes before reading its text.
                    XmlElement lifeCycleXe = doc.CreateElement("imsmd", "lifeCycle", CONSTANT.lomXmlns);
                    XmlElement lifeCycleContributeXe = doc.CreateElement("imsmd", "contribute", CONSTANT.lomXmlns);
                    XmlElement lifeCycleEntityXe = doc.CreateElement("imsmd", "entity", CONSTANT.lomXmlns);
                    lifeCycleEntityXe.InnerText = drs[0]["Entity"].ToString();
                    lifeCycleContributeXe.AppendChild(lifeCycleEntityXe);
                    lifeCycleXe.AppendChild(lifeCycleContributeXe);
                    XmlElement technicalXe = doc.CreateElement("imsmd", "technical", CONSTANT.lomXmlns);
                    XmlElement otherPlatformRequirementsXe = doc.CreateElement("imsmd", "otherPlatformRequirements", CONSTANT.lomXmlns);
                    otherPlatformRequirementsXe.AppendChild(createStringXe(doc, drs[0]["OtherPlatformRequirements"].ToString(), CONSTANT.lomXmlns));
                    // Two elements share the name imsmd:duration. The outer one sits in technical
                    // and wraps the inner one, which holds the text. The reader finds the outer
                    // one and reads its ChildNodes[0], the inner element's text. If the value is
                    // empty, the outer element stays childless and the reader reports 0.
                    XmlElement durationTXe = doc.CreateElement("imsmd", "duration", CONSTANT.lomXmlns);
                    XmlElement DurationXe = doc.CreateElement("imsmd", "duration", CONSTANT.lomXmlns);
                    // Handled the same way as TypicalLearningTime. The reader later turns what
                    // ConvertM2T produces back into whole minutes.
                    string miu = drs[0]["Duration"].ToString();
                    if (miu != "")
                    {
                        if (isIntValue(miu))
                        {
                            miu = bll.ConvertM2T(int.Parse(miu));
                        }
                        else
                        {
                            miu = "";
                        }
                    }

                    DurationXe.InnerText = miu;
                    if (miu != "")
                    {
                        durationTXe.AppendChild(DurationXe);
                    }
                    technicalXe.AppendChild(otherPlatformRequirementsXe);
                    technicalXe.AppendChild(durationTXe);


                    // The order of the four blocks is fixed here: general, educational, lifeCycle,
                    // technical.
                    lomXe.AppendChild(generalXe);
                    lomXe.AppendChild(educationalXe);
                    lomXe.AppendChild(lifeCycleXe);
                    lomXe.AppendChild(technicalXe);

                    metadataXe.AppendChild(lomXe);
                    resourceXe.AppendChild(metadataXe);


                    // If this folder does not exist, Directory.GetFiles throws
                    // DirectoryNotFoundException. That ends the whole method before anything is
                    // appended to the document.
                    string LoFolder = System.IO.Path.Combine(LosFolder, dtLo.Rows[i]["LoFolderName"].ToString());
                    List<string> fs = getFiles(LoFolder);
                    foreach (string f in fs)
                    {
                        XmlElement fileXe = doc.CreateElement("file", CONSTANT.manifstXmlns);
                        // f is the file's path relative to the unit folder, with a leading
                        // separator. For example, with LoFolder C:\pkg\SCOs\lo1, the file
                        // C:\pkg\SCOs\lo1\img\a.png gives f "\img\a.png" and href
                        // "SCOs/lo1/img/a.png". GetFileName takes the folder's last segment, which
                        // is LoFolderName when that name has no separators.
                        fileXe.SetAttribute("href", "SCOs/" + Path.GetFileName(LoFolder) + f.Replace("\\", "/"));
                        resourceXe.AppendChild(fileXe);
                    }
                    resourcesXc.AppendChild(resourceXe);
                }
                // Appended only after the loop, so an exception in any row leaves the document
                // without a resources element.
                doc.DocumentElement.AppendChild(resourcesXc);

            }
            catch (Exception)
            {
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }

        }

        /// <summary>
        /// Returns whether the text parses as an Int32. For example, "12" gives true, "1.5" gives
        /// false, and "99999999999" gives false because the overflow is caught. A null value makes
        /// Convert.ToInt32 return 0 without throwing, so it gives true.
        /// </summary>
        private static Boolean isIntValue(string value)
        {
            try
            {
                Convert.ToInt32(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }


        /// <summary>
        /// Lists every file under LoFolder, recursively, as paths relative to LoFolder. Within each
        /// folder, its own files come before those of its subfolders.
        /// </summary>
        private static List<string> getFiles(string LoFolder)
        {
            List<string> loFiles = new List<string>();
            GetFile(LoFolder, LoFolder, loFiles);
            return loFiles;
        }

        private static void GetFile(string srcPath, string folder, List<string> List)
        {
            string[] fs = Directory.GetFiles(folder);
            string[] folders = Directory.GetDirectories(folder);
            foreach (string file in fs)
            {
                // Directory.GetFiles returns full paths that begin with the folder passed in,
                // which itself begins with srcPath. Removing srcPath therefore leaves a path with
                // a leading separator, such as "\img\a.png". Replace removes every occurrence, not
                // only the leading one.
                List.Add(file.Replace(srcPath, ""));
            }

            foreach (string dir in folders)
            {
                GetFile(srcPath, dir, List);
            }
        }

        /// <summary>
        /// Always uses the prefix "imsmd", whatever namespace is passed, which keeps the names the
        /// readers search for consistent.
        /// </summary>
        private static XmlElement createStringXe(XmlDocument doc, string innerText, string NameSpaceUri)
        {
            XmlElement imsmdStringXe = doc.CreateElement("imsmd", "string", NameSpaceUri);
            imsmdStringXe.InnerText = innerText;
            return imsmdStringXe;
        }

        /// <summary>
        /// Joins every value whose "Key:" prefix matches. Extra colons inside the value are dropped
        /// rather than kept. For example "Description:a:b" gives "ab". Several matching entries are
        /// concatenated, and no match gives an empty string. A null imsmddescription gives an
        /// empty string.
        /// </summary>
        private static string getDataFromLom(XmlNode imsmddescription, String dataKey)
        {
            String dataValue = String.Empty;
            if (imsmddescription == null)
            {
                return dataValue;
            }
            foreach (var node in imsmddescription.ChildNodes)
            {
                // Key matching is exact and case-sensitive. For example, "Region:" splits into
                // ["Region", ""] and contributes an empty string. An entry with no colon has
                // length 1 and is skipped.
                string[] lomValue = ((XmlNode)node).InnerText.Split(':');
                int lomValueLength = lomValue.Length;
                if (lomValueLength > 1 && lomValue[0] == dataKey)
                {
                    for (int k = 1; k < lomValueLength; k++)
                    {
                        dataValue += lomValue[k];
                    }
                }

            }
            return dataValue;
        }

        /// <summary>
        /// Builds one course record from a loaded manifest. Counters, flags and upload state start
        /// at zero and ASSEMBLE_TYPE is set to 2. If the manifest has a course-level lom, each
        /// field is read from it with fallbacks. Otherwise most fields are filled from the
        /// organization title and fixed defaults.
        /// </summary>
        public static LMS_SCORM_COURSE getImsmanifestCourseInfo(XmlDocument doc, XmlNamespaceManager nsMgr)
        {
            LibBase bll = new LibBase();
            LMS_SCORM_COURSE imsmanifestCourseInfo = new LMS_SCORM_COURSE();
            dBASE_DATA dbbll = new dBASE_DATA();
            // Needs the "lom" prefix registered in nsMgr. It returns null when
            // /manifest/metadata/lom is absent or in another namespace, and that sends the method
            // into the fallback branch below.
            XmlNode courseLom = getCourseLomNode(doc, nsMgr);
            XmlNode analyseDataOrganization = getOrganizationNode(doc, nsMgr);
            imsmanifestCourseInfo.LOCAL_THUMB_PICTURE_PATH = "";
            // Turns the document's file URI back into a local path. This assumes the document
            // was loaded from a local file. The folder containing it is measured to get FILE_SIZE.
            imsmanifestCourseInfo.LOCAL_SCORM_PATH = new Uri(doc.BaseURI).LocalPath;
            // The size of the folder holding the manifest is stored as text.
            imsmanifestCourseInfo.FILE_SIZE = bll.GetDirectoryLength(Path.GetDirectoryName(imsmanifestCourseInfo.LOCAL_SCORM_PATH)).ToString();
            imsmanifestCourseInfo.LMS_ID = "";
            imsmanifestCourseInfo.LMS_SPECIALTY_COURSE_ID = CONSTANT.currentSelectCourseID;
            imsmanifestCourseInfo.LMS_SPECIALTY = CONSTANT.Specialty;
            imsmanifestCourseInfo.LMS_SPECIALTY_TYPE = CONSTANT.SpecialtyType;
            imsmanifestCourseInfo.LOCAL_UPLOAD_STATE = 0;
            imsmanifestCourseInfo.CREATOR_PLATFORM_SYS_USER_ID = "";

            // CREATOR_PLATFORM_SYS_USER_ID keeps its empty-string default when the current user
            // has no M_ID.
            if (CONSTANT.currentUser.M_ID != null)
            {
                imsmanifestCourseInfo.CREATOR_PLATFORM_SYS_USER_ID = CONSTANT.currentUser.M_ID;
            }
            imsmanifestCourseInfo.ASSEMBLE_TYPE = 2;
            imsmanifestCourseInfo.SOURCE_TYPE = 0;
            imsmanifestCourseInfo.DOWNLOAD_NUMBER = 0;
            imsmanifestCourseInfo.BROWSE_NUMBER = 0;
            imsmanifestCourseInfo.COLLECTION_NUMBER = 0;
            imsmanifestCourseInfo.CAN_VISIT = 0;
            imsmanifestCourseInfo.CAN_DOWNLOAD = 0;
            imsmanifestCourseInfo.FS_THUMB_ID = "";
            imsmanifestCourseInfo.IS_ESSENCE = 0;
            imsmanifestCourseInfo.TEACHER_CAN_DOWNLOAD = 0;
            imsmanifestCourseInfo.STU_CAN_DOWNLOAD = 0;
            if (analyseDataOrganization != null)
            {

                // When there is no organization, LOCAL_ID is left as the record's default.
                imsmanifestCourseInfo.LOCAL_ID = getXmlNodeAttribute(analyseDataOrganization, "identifier");

            }
            if (courseLom != null)
            {
                // getXmlNodeFromNode searches depth-first, so this is the first imsmd:title
                // anywhere under lom, which is general/title in manifests this class writes. Its
                // first child is the imsmd:string holding the text.
                XmlNode projectTitleNode = getXmlNodeFromNode(courseLom, "imsmd:title");
                imsmanifestCourseInfo.TITLE = "";
                if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                {
                    string TITLETemp = projectTitleNode.ChildNodes[0].InnerText;
                    imsmanifestCourseInfo.TITLE = TITLETemp;
                }

                projectTitleNode = getXmlNodeFromNode(courseLom, "imsmd:keyword");
                imsmanifestCourseInfo.KEYWORD = "";
                if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                {
                    imsmanifestCourseInfo.KEYWORD = projectTitleNode.ChildNodes[0].InnerText;
                }


                // The entity's whole InnerText is taken without checking for children. An empty
                // result falls back to the current user's name.
                projectTitleNode = getXmlNodeFromNode(courseLom, "imsmd:entity");
                imsmanifestCourseInfo.CONTRIBUTOR_UNIT = "";
                if (projectTitleNode != null)
                {
                    imsmanifestCourseInfo.CONTRIBUTOR_UNIT = projectTitleNode.InnerText;
                }
                if (imsmanifestCourseInfo.CONTRIBUTOR_UNIT == "")
                {
                    imsmanifestCourseInfo.CONTRIBUTOR_UNIT = CONSTANT.currentUser.M_Name;
                }

                projectTitleNode = getXmlNodeFromNode(courseLom, "imsmd:otherPlatformRequirements");
                imsmanifestCourseInfo.OTHER_REQUIRED = "";
                if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                {
                    imsmanifestCourseInfo.OTHER_REQUIRED = projectTitleNode.ChildNodes[0].InnerText;
                }
                // The description node is found once and reused for every key below. If it is
                // null, getDataFromLom returns "" for each key.
                projectTitleNode = getXmlNodeFromNode(courseLom, "imsmd:description");
                imsmanifestCourseInfo.DESCRIPTION = getDataFromLom(projectTitleNode, "Description");
                imsmanifestCourseInfo.TEACH_REQUIRED = getDataFromLom(projectTitleNode, "Requirement");
                // Lookups that return "" are treated as no match and replaced by the id of a fixed
                // default name. If that lookup is also empty or not numeric, int.Parse throws
                // FormatException.
                string tempData = dbbll.Context_SelectIDByName(getDataFromLom(projectTitleNode, "Context"));
                if (tempData == "")
                {
                    tempData = dbbll.Context_SelectIDByName("中等职业教育");
                }
                imsmanifestCourseInfo.SUITABLER = int.Parse(tempData);
                tempData = dbbll.UserRole_SelectIDByName(getDataFromLom(projectTitleNode, "IntendedEndUserRole"));
                if (tempData == "")
                {
                    tempData = dbbll.UserRole_SelectIDByName("学习者");
                }
                imsmanifestCourseInfo.USER_TYPE = int.Parse(tempData);
                imsmanifestCourseInfo.VERSION_LIMIT = getDataFromLom(projectTitleNode, "CopyrightAndOtherRestrictions");
                tempData = getDataFromLom(projectTitleNode, "Course");
                if (tempData == "")
                {
                    tempData = CONSTANT.currentCourseName;
                }
                imsmanifestCourseInfo.SUITABLE_COURSE = tempData;
                imsmanifestCourseInfo.SUITABLE_AREA = getDataFromLom(projectTitleNode, "Region");
                // EducationLevels and TypeOfSchool are kept as text, with a fixed literal as
                // default, not converted to ids.
                tempData = getDataFromLom(projectTitleNode, "EducationLevels");
                if (tempData == "")
                {
                    tempData = "中职";
                }
                imsmanifestCourseInfo.SUITABLE_DEGREE = tempData;
                tempData = getDataFromLom(projectTitleNode, "TypeOfSchool");
                if (tempData == "")
                {
                    tempData = "中职";
                }
                imsmanifestCourseInfo.SUITABLE_SCHOOL_TYPE = tempData;
                tempData = dbbll.Language_SelectIDByName(getDataFromLom(projectTitleNode, "Language"));
                if (tempData == "")
                {
                    tempData = dbbll.Language_SelectIDByName("中文");
                }
                imsmanifestCourseInfo.LANGUAGE_TYPE = int.Parse(tempData);
                tempData = getDataFromLom(projectTitleNode, "Contribute");
                if (tempData == "")
                {
                    tempData = CONSTANT.currentUser.M_Name;
                }
                imsmanifestCourseInfo.CONTRIBUTOR = tempData;
                // UPLOAD_TIME is set to the local time of this call, not to any date in the
                // manifest.
                imsmanifestCourseInfo.UPLOAD_TIME = System.DateTime.Now;

            }
            else
            {
                // Used when there is no course lom. Takes the organization's first child text,
                // which is its title in manifests this class writes. If the organization is
                // missing, ChildNodes is read on null and throws NullReferenceException.
                string OrganizationTitle = getOrganizationNode(doc, nsMgr).ChildNodes[0].InnerText;
                imsmanifestCourseInfo.TITLE = OrganizationTitle;
                imsmanifestCourseInfo.KEYWORD = OrganizationTitle;
                imsmanifestCourseInfo.CONTRIBUTOR_UNIT = CONSTANT.currentUser.M_Name;
                imsmanifestCourseInfo.OTHER_REQUIRED = "";
                imsmanifestCourseInfo.DESCRIPTION = "";
                imsmanifestCourseInfo.TEACH_REQUIRED = "";
                string ContextName = dbbll.Context_SelectIDByName("中等职业教育");
                imsmanifestCourseInfo.SUITABLER = int.Parse(ContextName);
                imsmanifestCourseInfo.VERSION_LIMIT = "";
                string UserRoleName = dbbll.UserRole_SelectIDByName("学习者");
                imsmanifestCourseInfo.USER_TYPE = int.Parse(UserRoleName);
                string courseName = CONSTANT.currentCourseName;
                imsmanifestCourseInfo.SUITABLE_COURSE = courseName;
                imsmanifestCourseInfo.SUITABLE_AREA = "";
                string eduLevel = "中职";
                imsmanifestCourseInfo.SUITABLE_DEGREE = eduLevel;
                string schoolType = "中职";
                imsmanifestCourseInfo.SUITABLE_SCHOOL_TYPE = schoolType;
                string language = dbbll.Language_SelectIDByName("中文");
                imsmanifestCourseInfo.LANGUAGE_TYPE = int.Parse(language);
                // CONTRIBUTOR is copied only when M_Name is non-null, while CONTRIBUTOR_UNIT above
                // is assigned M_Name directly.
                imsmanifestCourseInfo.CONTRIBUTOR = "";
                if (CONSTANT.currentUser.M_Name != null)
                {
                    imsmanifestCourseInfo.CONTRIBUTOR = CONSTANT.currentUser.M_Name;
                }
                imsmanifestCourseInfo.UPLOAD_TIME = System.DateTime.Now;
            }
            return imsmanifestCourseInfo;
        }

        /// <summary>
        /// Counts item elements on the assumption that the organization and each parent item have
        /// exactly one non-item child, the title. For example, an organization with a title and 2
        /// items, where the first item has a title and 3 items, gives (3 - 1) + (4 - 1) = 5. A
        /// missing organization, or one with only a title, gives 0.
        /// </summary>
        public static int getImsmanifestCourseNodeCount(XmlDocument doc, XmlNamespaceManager nsMgr)
        {
            int count = 0;
            XmlNode Organization = doc.SelectSingleNode("/ns:manifest/ns:organizations/ns:organization", nsMgr);
            if (Organization != null && Organization.ChildNodes.Count > 1)
            {
                count = count + Organization.ChildNodes.Count - 1;
                count = getItemChild(count, Organization);
            }
            return count;
        }

        /// <summary>
        /// For every direct child named "item" that has more than one child, adds its child count
        /// minus one and recurses. The name test is on the qualified name, so prefixed item
        /// elements are not counted.
        /// </summary>
        private static int getItemChild(int count, XmlNode fatherItem)
        {

            foreach (XmlNode itc in fatherItem.ChildNodes)
            {
                if (itc.Name == "item" && itc.ChildNodes.Count > 1)
                {
                    count = count + itc.ChildNodes.Count - 1;
                    count = getItemChild(count, itc);
                }
            }
            return count;
        }

        /// <summary>
        /// Returns every item as a flat chapter list in depth-first pre-order, parent before
        /// children. Top-level items get the organization identifier as their parent id.
        /// </summary>
        public static List<LMS_SCORM_CHAPTER> getImsmanifestCourseOrganize(XmlDocument doc, XmlNamespaceManager nsMgr)
        {
            List<LMS_SCORM_CHAPTER> courseOrganizes = new List<LMS_SCORM_CHAPTER>();
            XmlNode Organization = doc.SelectSingleNode("/ns:manifest/ns:organizations/ns:organization", nsMgr);
            if (Organization != null)
            {
                string courseIdentifier = getXmlNodeAttribute(Organization, "identifier");
                if (Organization.ChildNodes.Count > 1)
                {
                    setCourseOrganizes(courseOrganizes, Organization, courseIdentifier, courseIdentifier);
                }
            }

            return courseOrganizes;
        }

        /// <summary>
        /// Only children whose qualified name is "item" become chapters. Other children, such as
        /// the title, are skipped but still advance the index i.
        /// </summary>
        private static void setCourseOrganizes(List<LMS_SCORM_CHAPTER> list, XmlNode fatherItem, string fatherIdentifier, string courseIdentifier)
        {
            for (int i = 0; i < fatherItem.ChildNodes.Count; i++)
            {
                XmlNode item = fatherItem.ChildNodes[i];
                if (item.Name == "item")
                {
                    LMS_SCORM_CHAPTER courseOrganize = new LMS_SCORM_CHAPTER();

                    courseOrganize.CHAPTER_ID = getXmlNodeAttribute(item, "identifier");
                    // An item without a title child makes getXmlNodeChildNode return null, and
                    // InnerText then throws NullReferenceException.
                    courseOrganize.CHAPTER_NAME = getXmlNodeChildNode(item, "title").InnerText;
                    courseOrganize.LOCAL_SCORM_ID = 0;
                    courseOrganize.CHAPTER_PAREN_ID = fatherIdentifier;
                    courseOrganize.LOCAL_SCO_ID = getXmlNodeAttribute(item, "identifierref");
                    // SEQUENCE is the position among all child nodes of the parent, not among
                    // items. With the title first, items are numbered 1, 2, 3 and so on, not from
                    // 0.
                    courseOrganize.SEQUENCE = i;
                    list.Add(courseOrganize);
                    // More than one child means something besides the title, taken to be nested
                    // items, which are added right after this chapter.
                    if (item.ChildNodes.Count > 1)
                    {
                        setCourseOrganizes(list, item, courseOrganize.CHAPTER_ID, courseIdentifier);
                    }

                }
            }
        }

        /// <summary>
        /// Counts every child node of resources, so comments or other non-element children are
        /// included. A manifest without resources makes getResourcesNode return null, and this then
        /// throws.
        /// </summary>
        public static int getImsmanifestResourceNodeCount(XmlDocument doc, XmlNamespaceManager nsMgr)
        {
            return getResourcesNode(doc, nsMgr).ChildNodes.Count;
        }

        /// <summary>
        /// Produces one learning-object record per child of resources. A resource with a metadata
        /// child is read from its LOM, with per-field fallbacks. A resource without one gets its
        /// title from the organization item that refers to it, and fixed defaults elsewhere.
        /// </summary>
        public static List<LMS_SCORM_KNOWLEAGE> getImsmanifestLearningObject(XmlDocument doc, XmlNamespaceManager nsMgr)
        {
            List<LMS_SCORM_KNOWLEAGE> SCOs = new List<LMS_SCORM_KNOWLEAGE>();
            XmlNode resources = getResourcesNode(doc, nsMgr);
            dBASE_DATA dbbll = new dBASE_DATA();
            foreach (XmlNode resourceNd in resources.ChildNodes)
            {
                LMS_SCORM_KNOWLEAGE SCO = new LMS_SCORM_KNOWLEAGE();
                SCO.LOCAL_ID = getXmlNodeAttribute(resourceNd, "identifier");
                SCO.LMS_ID = ""; ;
                SCO.LMS_SPECIALTY_COURSE_ID = CONSTANT.currentSelectCourseID;
                SCO.LMS_SPECIALTY = CONSTANT.Specialty;
                SCO.LMS_SPECIALTY_TYPE = CONSTANT.SpecialtyType;
                SCO.LOCAL_UPLOAD_STATE = 0;
                // INDEX_URL keeps the full href. LOCAL_SCO_PATH keeps only its first path segment.
                SCO.INDEX_URL = getScoFolderPath(resourceNd);
                SCO.ITEM_REF = "";
                SCO.LOCAL_SCO_PATH = getScoFolderName(resourceNd);
                SCO.LOCAL_THUMB_PICTURE_PATH = "";
                SCO.FS_THUMB_ID = "";
                SCO.CREATOR_PLATFORM_SYS_USER_ID = "";
                if (CONSTANT.currentUser.M_ID != null)
                {
                    SCO.CREATOR_PLATFORM_SYS_USER_ID = CONSTANT.currentUser.M_ID;
                }
                SCO.ASSEMBLE_TYPE = 2;
                SCO.SOURCE_TYPE = 0;
                SCO.DOWNLOAD_NUMBER = 0;
                SCO.BROWSE_NUMBER = 0;
                SCO.CAN_DOWNLOAD = 0;
                SCO.CAN_VISIT = 0;
                SCO.IS_ESSENCE = 0;
                SCO.IS_DEL = 0;
                SCO.COLLECTION_NUMBER = 0;
                SCO.TEACHER_CAN_DOWNLOAD = 0;
                SCO.STU_CAN_DOWNLOAD = 0;
                // The attribute is matched by qualified name, and two capitalizations are tried.
                // If neither is present, KNOWLEAGE_TYPE is "".
                string scormtype = getXmlNodeAttribute(resourceNd, "adlcp:scormType");
                if (scormtype == "")
                {
                    scormtype = getXmlNodeAttribute(resourceNd, "adlcp:scormtype");
                }
                SCO.KNOWLEAGE_TYPE = scormtype;
                XmlNode metadataNode = getXmlNodeChildNode(resourceNd, "metadata");

                if (metadataNode != null)
                {
                    XmlNode projectTitleNode = getXmlNodeFromNode(metadataNode, "imsmd:title");
                    SCO.TITLE = "";
                    if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                    {
                        string TITLETemp = projectTitleNode.ChildNodes[0].InnerText;
                        SCO.TITLE = TITLETemp;
                    }

                    projectTitleNode = getXmlNodeFromNode(metadataNode, "imsmd:keyword");
                    // KEYWORD starts as the title, so a resource with no keyword uses its title as
                    // keyword.
                    SCO.KEYWORD = SCO.TITLE;
                    if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                    {
                        SCO.KEYWORD = projectTitleNode.ChildNodes[0].InnerText;
                    }

                    // The first child of typicalLearningTime is the imsmd:duration element. Its
                    // text is that element's content.
                    projectTitleNode = getXmlNodeFromNode(metadataNode, "imsmd:typicalLearningTime");
                    SCO.TYPICAL_LEARNING_TIME = 0;
                    if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                    {
                        string typicalLearningTime = projectTitleNode.ChildNodes[0].InnerText;
                        if (typicalLearningTime != "")
                        {
                            // The text is read as a duration and converted to whole minutes.
                            // For example "PT1H30M0S" gives 90.
                            SCO.TYPICAL_LEARNING_TIME = (int)XmlConvert.ToTimeSpan(typicalLearningTime).TotalMinutes;
                        }
                    }

                    // The imsmd:duration is looked up inside the technical element, so the
                    // educational one, which comes before technical, is not used here.
                    XmlNode technicalNode = getXmlNodeFromNode(metadataNode, "imsmd:technical");
                    projectTitleNode = technicalNode == null ? null : getXmlNodeFromNode(technicalNode, "imsmd:duration");
                    SCO.DURATION_LEARNING_TIME = 0;
                    if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                    {
                        string durationLearningTime = projectTitleNode.ChildNodes[0].InnerText;
                        if (durationLearningTime != "")
                        {
                            SCO.DURATION_LEARNING_TIME = (int)XmlConvert.ToTimeSpan(durationLearningTime).TotalMinutes;
                        }
                    }

                    // Unlike the course reader, the entity text is taken only when the node has
                    // children. An empty entity falls back to the current user's name.
                    projectTitleNode = getXmlNodeFromNode(metadataNode, "imsmd:entity");
                    SCO.CONTRIBUTOR_UNIT = "";
                    if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                    {
                        SCO.CONTRIBUTOR_UNIT = projectTitleNode.InnerText;
                    }
                    if (SCO.CONTRIBUTOR_UNIT == "")
                    {
                        SCO.CONTRIBUTOR_UNIT = CONSTANT.currentUser.M_Name;
                    }
                    projectTitleNode = getXmlNodeFromNode(metadataNode, "imsmd:otherPlatformRequirements");
                    SCO.OTHER_REQUIRED = "";
                    if (projectTitleNode != null && projectTitleNode.HasChildNodes)
                    {
                        SCO.OTHER_REQUIRED = projectTitleNode.ChildNodes[0].InnerText;
                    }

                    XmlNode imsmdDesc = getXmlNodeFromNode(metadataNode, "imsmd:description");
                    SCO.DESCRIPTION = getDataFromLom(imsmdDesc, "Description");

                    SCO.TEACH_REQUIRED = getDataFromLom(imsmdDesc, "Requirement");

                    // An unknown or missing interactivity type becomes 1 directly, without a
                    // second lookup. Interactivity level is handled the same way.
                    string tempData = dbbll.InteractivityType_SelectIDByName(getDataFromLom(imsmdDesc, "InteractivityType"));
                    if (tempData == "")
                    {
                        SCO.INTERACTIVE_TYPE = 1;
                    }
                    else
                    {
                        SCO.INTERACTIVE_TYPE = int.Parse(tempData);
                    }


                    tempData = dbbll.InteractivityLevel_SelectIDByName(getDataFromLom(imsmdDesc, "InteractivityLevel"));
                    if (tempData == "")
                    {
                        SCO.INTERACTIVE_DEGREE = 1;
                    }
                    else
                    {
                        SCO.INTERACTIVE_DEGREE = int.Parse(tempData);
                    }
                    // The resource type id stays a string and is not parsed. An unmatched value
                    // falls back to the id of a fixed default name.
                    tempData = dbbll.LearningResourceType_SelectIDByName(getDataFromLom(imsmdDesc, "LearningResourceType"));
                    if (tempData == "")
                    {

                        tempData = dbbll.LearningResourceType_SelectIDByName("行业标准");
                    }
                    SCO.LMS_RESOURCE_TYPE_ID = tempData;
                    tempData = dbbll.Context_SelectIDByName(getDataFromLom(imsmdDesc, "Context"));
                    if (tempData == "")
                    {
                        tempData = dbbll.Context_SelectIDByName("中等职业教育");
                        SCO.SUITABLER = int.Parse(tempData);
                    }
                    else
                    {
                        SCO.SUITABLER = int.Parse(tempData);
                    }
                    tempData = dbbll.Difficulty_SelectIDByName(getDataFromLom(imsmdDesc, "Difficulty"));
                    if (tempData == "")
                    {
                        tempData = dbbll.Difficulty_SelectIDByName("中等");
                    }
                    SCO.DIFFICULTY = int.Parse(tempData);
                    tempData = dbbll.UserRole_SelectIDByName(getDataFromLom(imsmdDesc, "IntendedEndUserRole"));
                    if (tempData == "")
                    {
                        tempData = dbbll.UserRole_SelectIDByName("学习者");
                    }
                    SCO.USER_TYPE = int.Parse(tempData);
                    tempData = getDataFromLom(imsmdDesc, "Course");
                    if (tempData == "")
                    {
                        tempData = CONSTANT.currentCourseName;
                    }
                    SCO.SUITABLE_COURSE = tempData;
                    SCO.SUITABLE_AREA = getDataFromLom(imsmdDesc, "Region");
                    tempData = getDataFromLom(imsmdDesc, "EducationLevels");
                    if (tempData == "")
                    {
                        tempData = "中职";
                    }
                    SCO.SUITABLE_DEGREE = tempData;
                    tempData = getDataFromLom(imsmdDesc, "TypeOfSchool");
                    if (tempData == "")
                    {
                        tempData = "中职";
                    }
                    SCO.SUITABLE_SCHOOL_TYPE = tempData;
                    tempData = dbbll.Language_SelectIDByName(getDataFromLom(imsmdDesc, "Language"));
                    if (tempData == "")
                    {
                        tempData = dbbll.Language_SelectIDByName("中文");
                    }
                    SCO.LANGUAGE_TYPE = int.Parse(tempData);
                    SCO.VERSION_LIMIT = getDataFromLom(imsmdDesc, "CopyrightAndOtherRestrictions");
                    tempData = getDataFromLom(imsmdDesc, "Contribute");
                    if (tempData != "")
                    {
                        SCO.CONTRIBUTOR = tempData;
                    }
                    else
                    {
                        SCO.CONTRIBUTOR = CONSTANT.currentUser.M_Name;
                    }
                    SCO.UPLOAD_TIME = System.DateTime.Now;
                    // Coverage is looked up as a "Coverage:" entry in description. If there is no
                    // such entry, the result is "".
                    SCO.COVERAGE = getDataFromLom(imsmdDesc, "Coverage");
                }
                else
                {
                    // The fixed placeholder title is replaced by the first child text of the
                    // organization item whose identifierref equals this resource's identifier,
                    // when one exists.
                    string projectTitle = "未命名知识点";
                    XmlNode OrganNode = getOrganizationItemNodeByRef(doc, SCO.LOCAL_ID, nsMgr);
                    if (OrganNode != null)
                    {
                        // ChildNodes[0] is taken to be the item's title, which holds in manifests
                        // this class writes.
                        projectTitle = OrganNode.ChildNodes[0].InnerText;
                    }
                    SCO.TITLE = projectTitle;
                    SCO.KEYWORD = projectTitle;
                    SCO.TYPICAL_LEARNING_TIME = 0;
                    SCO.DURATION_LEARNING_TIME = 0;
                    SCO.CONTRIBUTOR_UNIT = CONSTANT.currentUser.M_Name;
                    SCO.OTHER_REQUIRED = "";
                    SCO.DESCRIPTION = projectTitle;
                    SCO.TEACH_REQUIRED = "";
                    // With no metadata, every id comes from a lookup of a fixed default name. If a
                    // lookup returns a non-numeric value, int.Parse throws.
                    string InteractivityType = dbbll.InteractivityType_SelectIDByName("主动型");
                    SCO.INTERACTIVE_TYPE = int.Parse(InteractivityType);
                    string InteractivityLevel = dbbll.InteractivityLevel_SelectIDByName("中");
                    SCO.INTERACTIVE_DEGREE = int.Parse(InteractivityLevel);
                    string LearningResourceType = dbbll.LearningResourceType_SelectIDByName("行业标准");
                    SCO.LMS_RESOURCE_TYPE_ID = LearningResourceType;
                    string Context = dbbll.Context_SelectIDByName("中等职业教育");
                    SCO.SUITABLER = int.Parse(Context);
                    string Difficulty = dbbll.Difficulty_SelectIDByName("中等");
                    SCO.DIFFICULTY = int.Parse(Difficulty);
                    string UserRole = dbbll.UserRole_SelectIDByName("学习者");
                    SCO.USER_TYPE = int.Parse(UserRole);
                    string courseName = CONSTANT.currentCourseName;
                    SCO.SUITABLE_COURSE = courseName;
                    SCO.SUITABLE_AREA = "";
                    string EducationLevels = "中职";
                    SCO.SUITABLE_DEGREE = EducationLevels;
                    string schoolType = "中职";
                    SCO.SUITABLE_SCHOOL_TYPE = schoolType;
                    string language = dbbll.Language_SelectIDByName("中文");
                    SCO.LANGUAGE_TYPE = int.Parse(language);
                    SCO.VERSION_LIMIT = "";
                    SCO.CONTRIBUTOR = CONSTANT.currentUser.M_Name;
                    SCO.UPLOAD_TIME = System.DateTime.Now;
                    SCO.COVERAGE = "";
                }
                SCOs.Add(SCO);
            }
            return SCOs;
        }

        /// <summary>
        /// Returns the last segment of href. For example, "SCOs/lo1/index.html" gives "index.html".
        /// Split returns at least one element, so a missing href yields "".
        /// </summary>
        private static string getScoIndexFileName(XmlNode resourceNd)
        {
            string scoIndex = string.Empty;
            string href = getXmlNodeAttribute(resourceNd, "href");
            string[] hrefs = href.Split('/');
            int hrefLength = hrefs.Length;
            if (hrefLength > 0)
            {
                scoIndex = hrefs[hrefLength - 1];
            }
            return scoIndex;
        }

        /// <summary>
        /// Returns the first segment of href. For example, "SCOs/lo1/index.html" gives "SCOs", and
        /// "lo1/index.html" gives "lo1".
        /// </summary>
        private static string getScoFolderName(XmlNode resourceNd)
        {
            string scoIndex = string.Empty;
            string href = getXmlNodeAttribute(resourceNd, "href");
            string[] hrefs = href.Split('/');
            if (hrefs.Length > 0)
            {
                scoIndex = hrefs[0];
            }
            return scoIndex;
        }


        /// <summary>
        /// Returns href unchanged, or "" when the resource has none.
        /// </summary>
        private static string getScoFolderPath(XmlNode resourceNd)
        {
            string href = getXmlNodeAttribute(resourceNd, "href");
            return href;
        }

        /// <summary>
        /// Matches the attribute's qualified name, so prefixed attributes must be asked for as
        /// "prefix:name", such as "adlcp:scormType". Returns the first match, or "" when there is
        /// none.
        /// </summary>
        public static string getXmlNodeAttribute(XmlNode xd, string AttributeName)
        {
            string identifier = string.Empty;
            XmlAttributeCollection xac = xd.Attributes;
            if (xac.Count > 0)
            {
                foreach (XmlAttribute xa in xac)
                {
                    if (xa.Name == AttributeName)
                    {
                        identifier = xa.Value.ToString();
                        break;
                    }
                }
            }
            return identifier;
        }

        /// <summary>
        /// Looks only at direct children and compares qualified names. Returns the first match, or
        /// null.
        /// </summary>
        public static XmlNode getXmlNodeChildNode(XmlNode xd, string childNodeName)
        {
            XmlNode children = null;
            if (xd.HasChildNodes)
            {
                foreach (XmlNode xdc in xd.ChildNodes)
                {
                    if (xdc.Name == childNodeName)
                    {
                        children = xdc;
                        break;
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// Depth-first pre-order search over all descendants, by qualified name. The first match in
        /// document order wins, and the search stops as soon as one is found. Returns null when
        /// none matches.
        /// </summary>
        private static XmlNode getXmlNodeFromNode(XmlNode xd, string childNodeName)
        {
            XmlNode children = null;
            if (xd.HasChildNodes)
            {
                foreach (XmlNode xdc in xd.ChildNodes)
                {
                    if (xdc.Name == childNodeName)
                    {
                        children = xdc;
                        break;
                    }
                    else if (xdc.HasChildNodes)
                    {
                        // If the subtree has no match, children stays null and the loop moves to
                        // the next sibling. The check below stops the loop once a match comes
                        // back.
                        children = getXmlNodeFromNode(xdc, childNodeName);
                    }
                    if (children != null)
                    {
                        break;
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// Both xmlns and identifier must exist on the root element, or the attribute lookup
        /// returns null and reading Value throws. A root namespace equal to the first entry of
        /// Xmlns12 selects the 1.2 set. Any other namespace selects the 2004 set.
        /// </summary>
        public static XmlNamespaceManager parseImsmanifestXMLNamespace(XmlDocument doc)
        {

            XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
            string xmlns = doc.DocumentElement.Attributes["xmlns"].Value;
            string identifier = doc.DocumentElement.Attributes["identifier"].Value;
            if (xmlns == CONSTANT.Xmlns12[0])
            {
                // "ns" is the prefix every manifest query here uses for the default-namespace
                // elements, such as ns:manifest and ns:item.
                manager. AddNamespace("ns",CONSTANT.Xmlns12[0]);
                manager. AddNamespace(string.Empty,CONSTANT.Xmlns12[0]);
                // "lom" is the prefix getCourseLomNode uses. It is mapped to the second entry of
                // the chosen set.
                manager.AddNamespace("lom",CONSTANT.Xmlns12[1]);
                manager.AddNamespace("xmlns:xsi",CONSTANT.Xmlns12[2]);
                manager.AddNamespace("xmlns:adlcp",CONSTANT.Xmlns12[3]);
                manager.AddNamespace("identifier",identifier);
                manager.AddNamespace("xsi:schemaLocation",CONSTANT.Xmlns12[5]);
            }
            else
            {
                manager.AddNamespace("ns",CONSTANT.Xmlns2004[0]);
                manager.AddNamespace(string.Empty,CONSTANT.Xmlns2004[0]);
                manager.AddNamespace("lom",CONSTANT.Xmlns2004[1]);
                manager.AddNamespace("xmlns:xsi",CONSTANT.Xmlns2004[2]);
                manager.AddNamespace("xmlns:adlcp",CONSTANT.Xmlns2004[3]);
                manager.AddNamespace("xmlns:imsss",CONSTANT.Xmlns2004[4]);
                manager.AddNamespace("xmlns:adlseq",CONSTANT.Xmlns2004[5]);
                manager.AddNamespace("xmlns:adlnav",CONSTANT.Xmlns2004[6]);
                manager.AddNamespace("identifier",identifier);
                manager.AddNamespace("xsi:schemaLocation",CONSTANT.Xmlns2004[8]);
            }
            return manager;
        }

        /// <summary>
        /// Unlike parseImsmanifestXMLNamespace, a namespace that matches neither set gives ""
        /// rather than being treated as 2004.
        /// </summary>
        public static string getImsmanifestVersion(XmlDocument doc)
        {
            string versionCode = string.Empty;
            string xmlns = doc.DocumentElement.Attributes["xmlns"].Value;
            if (xmlns == CONSTANT.Xmlns12[0])
            {
                versionCode = "1.2";
            }
            else if (xmlns == CONSTANT.Xmlns2004[0])
            {
                versionCode = "2004";
            }
            return versionCode;
        }

        /// <summary>
        /// The identifier is placed inside double quotes in the XPath, so it must not contain a
        /// double quote. The search covers all item descendants of the first organization.
        /// </summary>
        private static XmlNode getOrganizationItemNode(XmlDocument doc, string identifier, XmlNamespaceManager nsMgr)
        {
            return doc.SelectSingleNode("/ns:manifest/ns:organizations/ns:organization", nsMgr).SelectSingleNode(".//ns:item[@identifier=\"" + identifier + "\"]", nsMgr);
        }
        /// <summary>
        /// Same pattern as getOrganizationItemNode, but matches identifierref. If there is no
        /// organization, the first SelectSingleNode returns null and the second call throws
        /// NullReferenceException.
        /// </summary>
        private static XmlNode getOrganizationItemNodeByRef(XmlDocument doc, string identifierref, XmlNamespaceManager nsMgr)
        {
            return doc.SelectSingleNode("/ns:manifest/ns:organizations/ns:organization", nsMgr).SelectSingleNode(".//ns:item[@identifierref=\"" + identifierref + "\"]", nsMgr);
        }
        /// <summary>
        /// Only the first organization is returned, or null when there is none.
        /// </summary>
        private static XmlNode getOrganizationNode(XmlDocument doc, XmlNamespaceManager nsMgr)
        {
            return doc.SelectSingleNode("/ns:manifest/ns:organizations/ns:organization", nsMgr);
        }

        /// <summary>
        /// Looks only at resource elements directly under resources, matched by the identifier
        /// attribute.
        /// </summary>
        private static XmlNode getResourcesOfNode(XmlDocument doc, string sIdentifierref, XmlNamespaceManager nsMgr)
        {
            return doc.DocumentElement.SelectSingleNode("./ns:resources/ns:resource[@identifier=\"" + sIdentifierref + "\"]", nsMgr);
        }

        private static XmlNode getResourcesNode(XmlDocument doc, XmlNamespaceManager nsMgr)
        {
            return doc.SelectSingleNode("/ns:manifest/ns:resources", nsMgr);
        }
        /// <summary>
        /// Returns the course-level lom under manifest metadata, or null, which sends
        /// getImsmanifestCourseInfo into its fallback branch.
        /// </summary>
        private static XmlNode getCourseLomNode(XmlDocument doc, XmlNamespaceManager nsMgr)
        {
            return doc.SelectSingleNode("/ns:manifest/ns:metadata/lom:lom", nsMgr);
        }

        /// <summary>
        /// When the file does not exist, an empty XmlDocument is returned. Its DocumentElement is
        /// null, so callers that read the root will throw.
        /// </summary>
        public static XmlDocument parseXML(string sXMLPath)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            if (File.Exists(sXMLPath))
            {
                xmldoc.Load(sXMLPath);
            }
            return xmldoc;
        }
    }
}
