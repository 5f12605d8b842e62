using System.Collections.Generic;
using DPSecureApp.Pages.NewSettings;
using Xunit;

namespace DPSecureApp.Tests
{
    // TimeLapseSettings.ParseDexToTimeLapseClass (which unpacks TIME_LAPSE) is a private member of a
    // WPF UserControl and cannot load under Mono, so TimeLapseValue is checked against the layout it
    // documents: end hour bits 20-24, start hour 15-19, weekday mask 8-14 (bit 8 Sunday), interval 0-3.
    public class SettingsTests
    {
        [Fact]
        public void TimeLapseValue_PacksADaytimeScheduleAndOneCrossingMidnight()
        {
            TimeLapseClass daytime = new TimeLapseClass
            {
                ExclusiveIndex = 4, StartTime = 8, EndTime = 17,
                Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true
            };
            // ParseDexToTimeLapseClass's own example: 0x00A8_7F05 is end 10, start 16, all seven days, interval 5.
            TimeLapseClass overnight = new TimeLapseClass
            {
                ExclusiveIndex = 5, StartTime = 16, EndTime = 10,
                Sunday = true, Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true
            };

            Assert.Equal((17 << 20) | (8 << 15) | (0x3E << 8) | 4, daytime.TimeLapseValue);
            Assert.Equal(0x00A87F05, overnight.TimeLapseValue);
        }

        [Fact]
        public void IsSettingInvalid_IsRaisedWhenNoWeekdayIsLeft()
        {
            TimeLapseClass timeLapse = new TimeLapseClass();
            List<string> changed = new List<string>();
            timeLapse.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Assert.Null(timeLapse.IsSettingInvalid);

            timeLapse.Saturday = true;
            Assert.False(timeLapse.IsSettingInvalid);
            timeLapse.Sunday = true;
            timeLapse.Saturday = false;
            Assert.False(timeLapse.IsSettingInvalid);
            timeLapse.Sunday = false;
            Assert.True(timeLapse.IsSettingInvalid);

            // The dialog's OK button follows this event.
            Assert.Equal(2, changed.FindAll(name => name == nameof(TimeLapseClass.IsSettingInvalid)).Count);
        }
    }
}
