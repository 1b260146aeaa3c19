/*
 * Stand-in for the TaskScheduler library, the .NET wrapper of the Windows Task Scheduler 1.0 API
 * (Scheduler, TaskList, Task, TriggerList and the daily, weekly and monthly triggers), which does
 * not exist off Windows. Only the members the program and its task editor use are here.
 * Each saved task is one small XML file, <name>.xml, in the folder named by the environment
 * variable TASKSCHEDULER_DIR (default <LocalApplicationData>/TaskScheduler), so tasks last from
 * one start to the next. Nothing is ever run: the tasks are only kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TaskScheduler
{
    /// <summary>
    /// The local scheduler; its Tasks list reads and writes the task folder.
    /// </summary>
    public class Scheduler
    {
        private TaskList tasks;

        public Scheduler()
        {
            string folder = Environment.GetEnvironmentVariable("TASKSCHEDULER_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskScheduler");
            tasks = new TaskList(folder);
        }

        public TaskList Tasks
        {
            get { return tasks; }
        }
    }

    /// <summary>
    /// The saved tasks. Names are compared without regard to case, as Windows does.
    /// </summary>
    public class TaskList : IEnumerable
    {
        private const string Extension = ".xml";
        private static readonly char[] badChars = "\\/:*?\"<>|".ToCharArray();
        private string folder;

        internal TaskList(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// A new task that is kept once Save is called. Throws ArgumentException when a task of
        /// that name exists or the name cannot be a task name.
        /// </summary>
        public Task NewTask(string name)
        {
            CheckName(name);
            if (FindFile(name) != null)
                throw new ArgumentException("The task \"" + name + "\" already exists.", "name");
            return new Task(this, name);
        }

        /// <summary>
        /// The saved task of that name, or null when there is none.
        /// </summary>
        public Task OpenTask(string name)
        {
            string file = FindFile(name);
            return file == null ? null : Task.Load(this, file);
        }

        /// <summary>
        /// Removes the saved task; false when there is none of that name.
        /// </summary>
        public bool Delete(string name)
        {
            string file = FindFile(name);
            if (file == null)
                return false;
            File.Delete(file);
            return true;
        }

        /// <summary>
        /// Every saved task, read afresh from its file.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (string file in TaskFiles())
                yield return Task.Load(this, file);
        }

        internal string PathOf(string name)
        {
            return Path.Combine(folder, name + Extension);
        }

        internal string FindFile(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            return TaskFiles().FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Write(Task task, XDocument doc)
        {
            Directory.CreateDirectory(folder);
            string file = PathOf(task.Name);
            string temp = file + ".tmp";
            doc.Save(temp);
            // A task saved before under other letter case keeps one file only.
            string old = FindFile(task.Name);
            if (old != null)
                File.Delete(old);
            File.Move(temp, file);
        }

        private IEnumerable<string> TaskFiles()
        {
            if (!Directory.Exists(folder))
                return new string[0];
            string[] files = Directory.GetFiles(folder, "*" + Extension);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            return files;
        }

        private static void CheckName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0 || name.IndexOfAny(badChars) != -1 || name.Any(char.IsControl))
                throw new ArgumentException("\"" + name + "\" is not a valid task name.", "name");
        }
    }

    /// <summary>
    /// One task: the program it would start and when. Changes are kept by Save.
    /// </summary>
    public class Task
    {
        private TaskList owner;
        private string name;
        private TriggerList triggers = new TriggerList();

        public string ApplicationName = "";
        public string Parameters = "";
        public string WorkingDirectory = "";
        public string Comment = "";
        public string Creator = "";

        internal Task(TaskList owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public TriggerList Triggers
        {
            get { return triggers; }
        }

        /// <summary>
        /// Writes the task to its file, replacing what was saved before under its name.
        /// </summary>
        public void Save()
        {
            XElement list = new XElement("Triggers");
            foreach (Trigger t in triggers)
                list.Add(t.ToXml());
            XDocument doc = new XDocument(new XElement("Task",
                new XElement("ApplicationName", ApplicationName ?? ""),
                new XElement("Parameters", Parameters ?? ""),
                new XElement("WorkingDirectory", WorkingDirectory ?? ""),
                new XElement("Comment", Comment ?? ""),
                new XElement("Creator", Creator ?? ""),
                list));
            owner.Write(this, doc);
        }

        internal static Task Load(TaskList owner, string file)
        {
            XElement root = XDocument.Load(file).Root;
            Task task = new Task(owner, Path.GetFileNameWithoutExtension(file));
            task.ApplicationName = (string)root.Element("ApplicationName") ?? "";
            task.Parameters = (string)root.Element("Parameters") ?? "";
            task.WorkingDirectory = (string)root.Element("WorkingDirectory") ?? "";
            task.Comment = (string)root.Element("Comment") ?? "";
            task.Creator = (string)root.Element("Creator") ?? "";
            XElement list = root.Element("Triggers");
            if (list != null)
                foreach (XElement e in list.Elements())
                    task.triggers.Add(Trigger.FromXml(e));
            return task;
        }
    }

    /// <summary>
    /// The triggers of one task, in the order they were added.
    /// </summary>
    public class TriggerList : IEnumerable
    {
        private List<Trigger> list = new List<Trigger>();

        public int Add(Trigger trigger)
        {
            if (trigger == null)
                throw new ArgumentNullException("trigger");
            list.Add(trigger);
            return list.Count - 1;
        }

        public void Clear()
        {
            list.Clear();
        }

        public int Count
        {
            get { return list.Count; }
        }

        public Trigger this[int index]
        {
            get { return list[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 0x1,
        Monday = 0x2,
        Tuesday = 0x4,
        Wednesday = 0x8,
        Thursday = 0x10,
        Friday = 0x20,
        Saturday = 0x40
    }

    /// <summary>
    /// A trigger that starts at a time of day.
    /// </summary>
    public abstract class Trigger
    {
        private short startHour;
        private short startMinute;

        protected Trigger(short hour, short minutes)
        {
            StartHour = hour;
            StartMinute = minutes;
        }

        public short StartHour
        {
            get { return startHour; }
            set
            {
                if (value < 0 || value > 23)
                    throw new ArgumentOutOfRangeException("StartHour", value, "The hour must be 0 to 23.");
                startHour = value;
            }
        }

        public short StartMinute
        {
            get { return startMinute; }
            set
            {
                if (value < 0 || value > 59)
                    throw new ArgumentOutOfRangeException("StartMinute", value, "The minute must be 0 to 59.");
                startMinute = value;
            }
        }

        internal abstract XElement ToXml();

        protected XElement Element(string kind)
        {
            return new XElement(kind, new XAttribute("StartHour", StartHour), new XAttribute("StartMinute", StartMinute));
        }

        internal static Trigger FromXml(XElement e)
        {
            short hour = (short)(int)e.Attribute("StartHour");
            short minutes = (short)(int)e.Attribute("StartMinute");
            switch (e.Name.LocalName)
            {
                case "DailyTrigger":
                    return new DailyTrigger(hour, minutes);
                case "WeeklyTrigger":
                    return new WeeklyTrigger(hour, minutes, (DaysOfTheWeek)(int)e.Attribute("WeekDays"));
                case "MonthlyTrigger":
                    string days = (string)e.Attribute("Days");
                    int[] list = days.Length == 0 ? new int[0] : days.Split(',').Select(d => int.Parse(d, CultureInfo.InvariantCulture)).ToArray();
                    return new MonthlyTrigger(hour, minutes, list);
                default:
                    throw new InvalidDataException("Unknown trigger " + e.Name.LocalName + ".");
            }
        }
    }

    /// <summary>
    /// Every day at the start time.
    /// </summary>
    public class DailyTrigger : Trigger
    {
        public DailyTrigger(short hour, short minutes) : base(hour, minutes)
        {
        }

        internal override XElement ToXml()
        {
            XElement e = Element("DailyTrigger");
            return e;
        }
    }

    /// <summary>
    /// On the given weekdays at the start time.
    /// </summary>
    public class WeeklyTrigger : Trigger
    {
        public DaysOfTheWeek WeekDays;

        public WeeklyTrigger(short hour, short minutes, DaysOfTheWeek daysOfTheWeek) : base(hour, minutes)
        {
            WeekDays = daysOfTheWeek;
        }

        internal override XElement ToXml()
        {
            XElement e = Element("WeeklyTrigger");
            e.Add(new XAttribute("WeekDays", (int)WeekDays));
            return e;
        }
    }

    /// <summary>
    /// On the given days of the given months at the start time.
    /// </summary>
    public class MonthlyTrigger : Trigger
    {
        private int[] days;

        public MonthlyTrigger(short hour, short minutes, int[] daysOfMonth) : base(hour, minutes)
        {
            Days = daysOfMonth;
        }

        public int[] Days
        {
            get { return days; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Days");
                foreach (int d in value)
                    if (d < 0 || d > 31)
                        throw new ArgumentOutOfRangeException("Days", d, "A day of the month must be 1 to 31.");
                days = value;
            }
        }

        internal override XElement ToXml()
        {
            XElement e = Element("MonthlyTrigger");
            e.Add(new XAttribute("Days", string.Join(",", days.Select(d => d.ToString(CultureInfo.InvariantCulture)))));
            return e;
        }
    }
}
