using System.ComponentModel;

namespace DPSecureApp.Pages.NewSettings
{
    /// <summary>
    /// The time-lapse schedule that TimeLapseSettings edits (its DataContext). TimeLapseValue packs
    /// it into the camera's TIME_LAPSE word the way ParseDexToTimeLapseClass unpacks it.
    /// </summary>
    public class TimeLapseClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int exclusiveIndex;
        private int startTime;
        private int endTime;
        private bool[] days = new bool[7];
        private bool? isSettingInvalid;

        /// <summary>Interval index, bits 0-3 (0 = Off).</summary>
        public int ExclusiveIndex
        {
            get { return exclusiveIndex; }
            set { exclusiveIndex = value; OnPropertyChanged(nameof(ExclusiveIndex)); }
        }

        /// <summary>Start hour 0-23, bits 15-19.</summary>
        public int StartTime
        {
            get { return startTime; }
            set { startTime = value; OnPropertyChanged(nameof(StartTime)); OnPropertyChanged(nameof(IsNextDay)); }
        }

        /// <summary>End hour 0-23, bits 20-24.</summary>
        public int EndTime
        {
            get { return endTime; }
            set { endTime = value; OnPropertyChanged(nameof(EndTime)); OnPropertyChanged(nameof(IsNextDay)); }
        }

        // Weekday mask, bits 8-14: bit 0 Sunday through bit 6 Saturday.
        public bool Sunday { get { return days[0]; } set { SetDay(0, value, nameof(Sunday)); } }
        public bool Monday { get { return days[1]; } set { SetDay(1, value, nameof(Monday)); } }
        public bool Tuesday { get { return days[2]; } set { SetDay(2, value, nameof(Tuesday)); } }
        public bool Wednesday { get { return days[3]; } set { SetDay(3, value, nameof(Wednesday)); } }
        public bool Thursday { get { return days[4]; } set { SetDay(4, value, nameof(Thursday)); } }
        public bool Friday { get { return days[5]; } set { SetDay(5, value, nameof(Friday)); } }
        public bool Saturday { get { return days[6]; } set { SetDay(6, value, nameof(Saturday)); } }

        /// <summary>
        /// True when no weekday is chosen (the dialog then shows "select at least one day" and
        /// disables OK); null until a weekday has been set.
        /// </summary>
        public bool? IsSettingInvalid
        {
            get { return isSettingInvalid; }
            private set
            {
                if (isSettingInvalid == value)
                    return;
                isSettingInvalid = value;
                OnPropertyChanged(nameof(IsSettingInvalid));
            }
        }

        /// <summary>The end hour is on the next day: the schedule crosses midnight.</summary>
        public bool IsNextDay
        {
            get { return endTime <= startTime; }
        }

        public int TimeLapseValue
        {
            get
            {
                int week = 0;
                for (int i = 0; i < 7; i++)
                {
                    if (days[i])
                        week |= 1 << i;
                }
                return ((endTime & 0x1F) << 20) | ((startTime & 0x1F) << 15) | (week << 8) | (exclusiveIndex & 0xF);
            }
        }

        private void SetDay(int day, bool value, string name)
        {
            days[day] = value;
            OnPropertyChanged(name);
            IsSettingInvalid = !(days[0] || days[1] || days[2] || days[3] || days[4] || days[5] || days[6]);
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
