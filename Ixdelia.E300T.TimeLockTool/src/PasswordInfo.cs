/*
 * Describes one time-limited password: its text, its day count (a number or "Forever"), its start
 * time and its PasswordState. RemainDays and IsNotExpire are computed from these on every read.
 * ForeverPassword is a single shared instance, while OneDayPassword is rebuilt on each read from
 * the MAC id and today's date. Password and ValidDays raise PropertyChanged when set; Begindate
 * and PasswordState raise nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Ixdelia.E300T.Safe;

namespace Ixdelia.E300T.TimeLockTool
{
    public class PasswordInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Each read builds a new instance. The MAC id is split on '-' and each part is parsed as a
        /// hex byte, then year, month and day are appended as two-byte Int16 values, so the input
        /// differs from day to day. The AES.Encrypt output elements are summed as ints to give the
        /// password text: for example, outputs 10, 200 and 5 give "215". Aggregate throws if that
        /// output is empty.
        /// </summary>
        public static PasswordInfo OneDayPassword
        {
            get
            {
                PasswordInfo passwordInfo = new PasswordInfo();
                List<byte> macid = HardwareHelper.GetMacId().Split('-').Select(s => Convert.ToByte(s, 16)).ToList();
                macid.AddRange(BitConverter.GetBytes((Int16)DateTime.Now.Year));
                macid.AddRange(BitConverter.GetBytes((Int16)DateTime.Now.Month));
                macid.AddRange(BitConverter.GetBytes((Int16)DateTime.Now.Day));
                List<int> pass = AES.Encrypt(macid.ToArray(),SystemSetting.SafeKey).Select(Convert.ToInt32).ToList();
                passwordInfo.Password =pass.Aggregate((a, b) => a + b).ToString();
                passwordInfo.ValidDays = "3";
                passwordInfo.Begindate = DateTime.MinValue;

                return passwordInfo;
            }
        }

     
        /// <summary>
        /// ForeverPassword is created once here, so every caller shares this one object and sees
        /// any change made to its state or text.
        /// </summary>
        static PasswordInfo()
        {

            ForeverPassword= new PasswordInfo()
            {
                ValidDays = "Forever", Password = "999999"
            };
        }
 
        public static PasswordInfo ForeverPassword { get;}

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An unused password always counts as not expired; once it is Using or Used, it counts
        /// only while RemainDays is above zero.
        /// </summary>
        public bool IsNotExpire => PasswordState != PasswordState.UnUsed ? RemainDays > 0 : PasswordState == PasswordState.UnUsed;

        private string _Password;

        public string Password
        {
            get { return _Password; }
            set { Set(ref _Password, value); }

        }

        private string _days;
        public string ValidDays
        {
            get
            {
                return _days;
            }

            // "Forever" is stored as is; any other value must parse as an int, because
            // Convert.ToInt32 throws otherwise, and must be zero or more.
            set
            {
                if (value == "Forever")
                {
                    _days = value;
                        
                }
                else
                {
                    if (Convert.ToInt32(value) < 0) throw new ArgumentException("InvalidDays can not be minus");
                    _days = value;
                }
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Forever gives int.MaxValue, UnUsed gives the full ValidDays and Used gives 0. Using
        /// subtracts the days elapsed since Begindate and rounds up: ValidDays 30 started 2.5 days
        /// ago gives ceiling(27.5) = 28, and negative results clamp to 0.
        /// </summary>
        public int RemainDays
        {
            get
            {
                if (ValidDays == "Forever")
                    return int.MaxValue;
                switch (PasswordState)
                {
                    case PasswordState.UnUsed:
                        return Convert.ToInt32(ValidDays);
                    case PasswordState.Used:
                        return 0;

                    default:
                       double used= (DateTime.Now - Begindate).TotalDays;

                       int leftDay=(int) Math.Ceiling(Convert.ToInt32(ValidDays) - used);
                        return leftDay < 0 ? 0 : leftDay;
                }
                
            }
        }


        public override string ToString()
        {
            return
                $"{Password.PadLeft(10)} {IsNotExpire.ToString().PadLeft(10)} {PasswordState.ToString().PadLeft(10)} {RemainDays.ToString().PadLeft(10)} {ValidDays.ToString().PadLeft(10)} {Begindate.ToString("yyyy-MM-dd hh:mm:ss")}";
        }

      private  void Set<T>(ref T var, T value, [System.Runtime.CompilerServices.CallerMemberName]string memberName = "")
        {
            var = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        }
        private void OnPropertyChange([System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        }
        
        
        public DateTime Begindate { get; set; } = DateTime.MinValue;
        public PasswordState PasswordState { get; set; } = PasswordState.UnUsed;
    }
}
