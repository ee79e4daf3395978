/*
 * Sends replay settings to display equipment. Run reads the start and end dates and times from
 * four form controls and joins each date with its time into StartTime and EndTime. It then parses
 * the action's parameter string as the play speed. Only when that parse succeeds is the settings
 * object, as an array, written to every equipment whose type name starts with
 * Zenrolor.Equip.Display.
 */
using System;
using System.Linq;
using Zenrolor.Action.Base;
using Zenrolor.Equips;

namespace Zenrolor.Action.Default.SynchroData
{
    /// <summary>
    /// 数据回播时候的回放速度参数，指定定开始结束时间
    /// </summary>
    public class EquipReadDataSpeed : DatabaseAction, IAction
    {
        public void Run(RuntimeParameter runtime)
        {
            this.RunIni(runtime);

            //提示参数信息
            SelectParameters parm = new SelectParameters();
            var StartDateDBMC = this.GetAllFormMCControlByKey("StartDate").FirstOrDefault();
            var EndDateDBMC = this.GetAllFormMCControlByKey("EndDate").FirstOrDefault();
            var StartTimeDBMC = this.GetAllFormMCControlByKey("StartTime").FirstOrDefault();
            var EndTimeDBMC = this.GetAllFormMCControlByKey("EndTime").FirstOrDefault();

            // If any of the four controls is missing, both times stay null and are sent as null.
            if (StartTimeDBMC != null && EndTimeDBMC != null && StartDateDBMC != null && EndDateDBMC != null)
            {
                // Only the date control's yyyy-MM-dd part and the time control's HH:mm:ss part are
                // kept, for example "D 08:30:00". The time control's date and the date control's
                // time of day are therefore ignored.
                parm.StartTime = Convert.ToDateTime((Convert.ToDateTime(StartDateDBMC.MCValue)).ToString("yyyy-MM-dd") + " " + Convert.ToDateTime(StartTimeDBMC.MCValue).ToString("HH:mm:ss"));
                parm.EndTime = Convert.ToDateTime((Convert.ToDateTime(EndDateDBMC.MCValue)).ToString("yyyy-MM-dd") + " " + Convert.ToDateTime(EndTimeDBMC.MCValue).ToString("HH:mm:ss"));
            }

            double playSpeed = 1;
            // When the text is not a number, nothing is written to any equipment, and the
            // equipment keeps whatever settings it had.
            if (double.TryParse(runtime.Parameters, out playSpeed))
            {
                parm.PlaySpeed = playSpeed;

                foreach (var equip in Zenrolor.Equips.Factory.Instance.AllEquips.Values)
                {
                    if (equip.GetType().FullName.StartsWith("Zenrolor.Equip.Display"))
                    {
                        // The equipment receives 0, 0 and the array [StartTime, EndTime,
                        // PlaySpeed]. SearchCount is never part of it.
                        equip.Write(0, 0, parm.ToData());
                    }
                }
            }
        }

        /// <summary>
        /// 选择播放参数列表
        /// </summary>
        class SelectParameters
        {
            private double _playspeed = 1;

            public SelectParameters()
            {
                this.StartTime = null;
                this.EndTime = null;
                this.PlaySpeed = 1;
                this.SearchCount = 0;
            }

            public DateTime? StartTime { get; set; }
            public DateTime? EndTime { get; set; }
            public double PlaySpeed
            {
                get
                {
                    return _playspeed;
                }
                // Zero or negative speeds are stored as 0, so -2 becomes 0. There is no upper
                // limit.
                set
                {
                    _playspeed = value;
                    if (_playspeed <= 0)
                    {
                        _playspeed = 0;
                    }
                }
            }
            public int SearchCount { get; set; }

            public object[] ToData()
            {
                return new object[] 
                {
                    this.StartTime,
                    this.EndTime,
                    this.PlaySpeed
                };
            }
        }
    }
}
