using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Ionic.Zip;
using KivaCore.Equipment;
using KivaCore.PvEquipmentDatabase;
using KivaCore.TraceData;
using PVA.History;
using PVA.PvDesign;
using PVA.PvDesignTree.ViewModels;

namespace PVA
{
    /// <summary>
    /// An open project: a zip file holding the settings (Project.xml), the module definition
    /// (Module.bin) and every measurement stored under a design node
    /// (Measurements/&lt;node id&gt;/&lt;date ticks&gt;.xml). The file is not held open: each change
    /// reads, updates and saves it, so closing a project only means dropping it.
    /// </summary>
    public class PvaPcProjectZip
    {
        /// <summary>
        /// The extension the program gives its project files.
        /// </summary>
        public const string FileExtension = ".pvaproj";

        private const string SettingEntry = "Project.xml";
        private const string ModuleEntry = "Module.bin";
        private const string MeasurementFolder = "Measurements/";

        private static readonly XmlSerializer SettingSerializer = new XmlSerializer(typeof(PvaPcProjectSetting));
        private static readonly XmlSerializer MeasurementSerializer = new XmlSerializer(typeof(PvaNodeMeasurement));

        private PvaPcProjectZip(PvaPcProjectSetting setting)
        {
            PvaPcProjectSetting = setting;
            MeasureManager = new PvaMeasuresManager(this);
        }

        public PvaPcProjectSetting PvaPcProjectSetting { get; private set; }

        public PvaMeasuresManager MeasureManager { get; private set; }

        /// <summary>
        /// Writes a new project file, without measurements, at the setting's FileName (replacing
        /// a file there) and puts it first in the recent projects.
        /// </summary>
        public static PvaPcProjectZip Create(PvaPcProjectSetting setting)
        {
            var project = new PvaPcProjectZip(setting);
            using (var zip = new ZipFile())
            {
                project.WriteSetting(zip);
                zip.Save(setting.FileName);
            }
            ProjectHistory.Add(setting.FileName);
            return project;
        }

        /// <summary>
        /// Reads a project file with all its measurements and puts it first in the recent
        /// projects. Throws when the file can't be read or is no project.
        /// </summary>
        public static PvaPcProjectZip Open(string fileName)
        {
            PvaPcProjectZip project;
            using (ZipFile zip = ZipFile.Read(fileName))
            {
                if (zip[SettingEntry] == null)
                    throw new InvalidDataException(fileName + " is not a project file.");
                var setting = (PvaPcProjectSetting)SettingSerializer.Deserialize(Read(zip[SettingEntry]));
                setting.FileName = fileName;
                if (zip[ModuleEntry] != null)
                    setting.KivaModuleDefinition = (ModuleDefinition)new BinaryFormatter().Deserialize(Read(zip[ModuleEntry]));
                project = new PvaPcProjectZip(setting);
                foreach (ZipEntry entry in zip.Entries.Where(x => !x.IsDirectory && x.FileName.StartsWith(MeasurementFolder)))
                {
                    project.MeasureManager.Load((PvaNodeMeasurement)MeasurementSerializer.Deserialize(Read(entry)));
                }
            }
            ProjectHistory.Add(fileName);
            return project;
        }

        /// <summary>
        /// Writes the settings and the module definition to the file (the measurements are
        /// written as they are added or deleted).
        /// </summary>
        public void Save()
        {
            Update(WriteSetting);
        }

        /// <summary>
        /// Makes a finished sweep the active measurement, assigned to no node yet.
        /// </summary>
        public void SaveSnapshot(Measurement.MeasurementSnapshot snapshot)
        {
            if (snapshot == null)
                return;
            var traceData = new TraceData
                                {
                                    DateTime = snapshot.MeasureDateTime,
                                    MeasuredVoc = snapshot.Voc,
                                    MeasuredIsc = snapshot.Isc,
                                    MeasuredVmpp = snapshot.Vmp,
                                    MeasuredImpp = snapshot.Imp,
                                    MeasuredPmax = snapshot.Pmax,
                                    MeasuredPvTemperature = snapshot.Tpv,
                                    TemperatureOffset = snapshot.TemperatureOffset,
                                    MeasuredIrradianceNoCal = snapshot.IrradianceNoCal,
                                    IrradianceCalFactor = snapshot.IrradianceCalFactor,
                                    SeriesResistance = snapshot.WireResistance
                                };
            MeasureManager.ActiveMeasurement = new ActiveMeasurement(snapshot.MeasureDateTime, traceData, new List<INodePath>(), string.Empty, false);
        }

        /// <summary>
        /// Deletes the newest stored measurement (at all its nodes).
        /// </summary>
        public void ClearLast()
        {
            MeasureManager.ClearLast();
        }

        /// <summary>
        /// Deletes every stored measurement.
        /// </summary>
        public void ClearAll()
        {
            MeasureManager.ClearAll();
        }

        /// <summary>
        /// Adds and deletes measurement entries in one write of the file.
        /// </summary>
        internal void WriteMeasurements(IEnumerable<PvaNodeMeasurement> added, IEnumerable<PvaNodeMeasurement> deleted)
        {
            Update(zip =>
                {
                    foreach (string name in deleted.Select(EntryName).Where(zip.ContainsEntry))
                    {
                        zip.RemoveEntry(name);
                    }
                    foreach (PvaNodeMeasurement measurement in added)
                    {
                        zip.UpdateEntry(EntryName(measurement), Serialize(MeasurementSerializer, measurement));
                    }
                });
        }

        private static string EntryName(PvaNodeMeasurement measurement)
        {
            return MeasurementFolder + measurement.NodeId + "/" + measurement.MeasDate.Ticks + ".xml";
        }

        private void WriteSetting(ZipFile zip)
        {
            zip.UpdateEntry(SettingEntry, Serialize(SettingSerializer, PvaPcProjectSetting));
            if (PvaPcProjectSetting.KivaModuleDefinition == null)
            {
                if (zip.ContainsEntry(ModuleEntry))
                    zip.RemoveEntry(ModuleEntry);
                return;
            }
            var module = new MemoryStream();
            new BinaryFormatter().Serialize(module, PvaPcProjectSetting.KivaModuleDefinition);
            zip.UpdateEntry(ModuleEntry, module.ToArray());
        }

        private void Update(Action<ZipFile> change)
        {
            using (ZipFile zip = ZipFile.Read(PvaPcProjectSetting.FileName))
            {
                change(zip);
                zip.Save();
            }
        }

        private static byte[] Serialize(XmlSerializer serializer, object value)
        {
            var stream = new MemoryStream();
            serializer.Serialize(stream, value);
            return stream.ToArray();
        }

        private static Stream Read(ZipEntry entry)
        {
            var stream = new MemoryStream();
            entry.Extract(stream);
            stream.Position = 0;
            return stream;
        }
    }
}
