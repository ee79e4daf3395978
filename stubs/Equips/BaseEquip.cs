// Stand-in for the host's equipment drivers: a plain device that reads its data items every
// Main.ReadHz milliseconds, and the registry of the equipment in use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ICSharpCode.Core;

namespace Zenrolor.Equips
{
    public class Factory
    {
        public static Factory Instance { get; } = new Factory();

        public Dictionary<string, BaseEquip> AllEquips { get; } = new Dictionary<string, BaseEquip>();
    }

    public class ReadEventArgs : EventArgs
    {
        /// <summary>
        /// KeyName to value of each data item read.
        /// </summary>
        public Dictionary<string, object> Data { get; set; }
    }

    public class EquipMain
    {
        public int ReadHz { get; set; } = 1000;
    }

    public class EquipGroup
    {
        public Dictionary<string, EquipData> Data { get; } = new Dictionary<string, EquipData>();
    }

    public class EquipData
    {
        public string KeyName { get; set; }
        public bool IsSave { get; set; }
        public object Value { get; set; }
    }

    public class BaseEquip
    {
        public delegate void ReadDataHandler(object sender, ReadEventArgs e);

        public event ReadDataHandler EquipReadData;

        Timer timer;

        public EquipMain Main { get; } = new EquipMain();

        public Dictionary<string, EquipGroup> Group { get; } = new Dictionary<string, EquipGroup>();

        /// <summary>
        /// Starts reading the data items every Main.ReadHz milliseconds.
        /// </summary>
        public void Start()
        {
            timer = new Timer(state =>
            {
                try { Read(); }
                catch (Exception e) { LoggingService.Error("设备读取失败", e); }
                timer.Change(Main.ReadHz, Timeout.Infinite);
            }, null, Main.ReadHz, Timeout.Infinite);
        }

        /// <summary>
        /// Reads every data item once and raises EquipReadData with their values.
        /// </summary>
        public void Read()
        {
            Dictionary<string, object> data = Group.Values.SelectMany(g => g.Data.Values).ToDictionary(d => d.KeyName, d => d.Value);
            EquipReadData?.Invoke(this, new ReadEventArgs { Data = data });
        }

        public virtual void Write(int block, int index, object[] data)
        {
            LoggingService.Info(string.Format("写入设备 {0}/{1}：{2}", block, index, string.Join(", ", data)));
        }
    }
}

namespace Zenrolor.Equip.Display
{
    /// <summary>
    /// The display equipment: keeps the last replay range and speed that Write gave it.
    /// </summary>
    public class DisplayEquip : Zenrolor.Equips.BaseEquip
    {
        public object[] Replay { get; private set; }

        public override void Write(int block, int index, object[] data)
        {
            Replay = data;
            base.Write(block, index, data);
        }
    }
}
