/*
 * Holds a list of time-lock passwords, tracks which one is active, and moves entries between
 * PasswordState values as passwords are selected, renamed or given new day counts. EnableTimeLock
 * gates CheckCurentPassword: with the lock off it always passes, and with it on a selected,
 * unexpired password is needed. SetTimeLock(true) resets every entry, after which SelectPassword
 * activates one. ToEntity flattens the list for export, tagging each entry with the MAC id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Ixdelia.E300T.Infrastructure.ExcelHelper;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Safe;
using Newtonsoft.Json;

namespace Ixdelia.E300T.TimeLockTool
{

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TimeLockManager : IEqual<TimeLockManager>,  INotifyPropertyChanged
    {
        /// <summary>
        /// Points at a list entry, at a fresh OneDayPassword that is also added to the list, at the
        /// shared ForeverPassword, or at null after SetTimeLock(true).
        /// </summary>
        private PasswordInfo _currentPassword;

        private bool _enableTimeLock;

        public PasswordInfo CurrentPassword
        {
            get { return _currentPassword; }
            // Assigning here changes no PasswordState and raises no notification, unlike
            // SelectPassword.
            set
            {
                _currentPassword = value;
                
            }
        }

        public bool EnableTimeLock
        {
            get { return _enableTimeLock; }
            set
            {
                _enableTimeLock = value;
                OnPropertyChanged(nameof(EnableTimeLock));
            }
        }

        
        /// <summary>
        /// With the lock enabled and no password selected, the null check yields false.
        /// </summary>
        public bool CheckCurentPassword => EnableTimeLock ?  _currentPassword?.IsNotExpire == true : true ;


       
        /// <summary>
        /// Seven 30-day entries with text "0" plus the Forever entry give eight entries.
        /// SelectPassword rejects "0", so these entries need UpdatePassword before use.
        /// </summary>
        public static  TimeLockManager CreateDefault()
        {
            var t= new TimeLockManager();
            t.Init(7);
            t.Name = "TimeLock";
            return t;
        }
        public  DateTime DateTimeCreated { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Clears the list, then adds count entries followed by the shared ForeverPassword; a count
        /// of 0 leaves only the Forever entry.
        /// </summary>
        public void Init(int count)
        {
            PasswordList?.Clear();
            for (int i = 0; i < count; i++)
            {
                var passwordInfo = new PasswordInfo() { ValidDays = "30", Password = "0" };
                PasswordList.Add(passwordInfo);
            }
            PasswordList.Add(PasswordInfo.ForeverPassword);
        }

    

        /// <summary>
        /// Checks run in order: the literal "0" is rejected, then today's OneDayPassword is tried,
        /// then the list is searched. A one-day match takes the place of the first non-Forever
        /// entry; if there is none, Remove(null) removes nothing and the list just grows. The
        /// previous current password is marked Used, and the new one becomes Using from now.
        /// </summary>
        public Tuple<bool,string> SelectPassword(string password)
        {
       
              if (password == "0")
                   return new Tuple<bool, string>(false, "default password is not valid");
              var one=PasswordInfo.OneDayPassword;
              if (password == one.Password)
              {
                  var p=PasswordList.FirstOrDefault(s => s.ValidDays != "Forever");
                   PasswordList.Remove(p);
                   PasswordList.Add(one);
                   if (_currentPassword != null)
                       _currentPassword.PasswordState = PasswordState.Used;
                   _currentPassword = one;
                   _currentPassword.PasswordState = PasswordState.Using;
                   _currentPassword.Begindate = DateTime.Now;
                   return new Tuple<bool, string>(true,"update success");
              }
              var isExist = PasswordList.Any(s => s.Password == password);
              if (!isExist)
                  return new Tuple<bool, string>(false, "password is not exist");
              var newPassword = PasswordList.First(s => s.Password == password);
              if (!newPassword.IsNotExpire)
                  return new Tuple<bool, string>(false, "password is expire");
              // Example: if "A" is Using and "B" is selected, A becomes Used (RemainDays 0, so it
              // can't be selected again), while the Forever entry returns to UnUsed and stays
              // selectable.
              if (_currentPassword != null)
              {
                  if (_currentPassword.Password == newPassword.Password)
                      return new Tuple<bool, string>(false, "password is selected");

                  _currentPassword.PasswordState = _currentPassword.ValidDays == "Forever"
                      ? PasswordState.UnUsed
                      : PasswordState.Used;
                  // Applies the same rule to the first list entry whose text matches the current
                  // password.
                  var old = PasswordList.First(s => s.Password == _currentPassword.Password);
                  old.PasswordState = old.ValidDays == "Forever" ? PasswordState.UnUsed : PasswordState.Used;
              }

              _currentPassword = newPassword;
              _currentPassword.PasswordState = PasswordState.Using;
              _currentPassword.Begindate=DateTime.Now;

              return new Tuple<bool,string>(true,"update success");
         
        }

        /// <summary>
        /// Enabling puts every entry back to UnUsed with Begindate MinValue and clears the current
        /// password, so CheckCurentPassword fails until SelectPassword succeeds. Disabling points
        /// the current password at the shared ForeverPassword and leaves entry states as they are.
        /// </summary>
        public void SetTimeLock(bool islock)
        {
            EnableTimeLock = islock;
            if (islock)
            {
                PasswordList.ForEach(s => { 
                    s.PasswordState = PasswordState.UnUsed;
                    s.Begindate = DateTime.MinValue;
                });
                _currentPassword = null;
            }
            else
            {
                _currentPassword = PasswordInfo.ForeverPassword;
            }
        }

        /// <summary>
        /// Negative days are rejected before the lookup. Only the first matching entry changes. For
        /// a Using entry, RemainDays is recounted from its original Begindate: a 30-day entry
        /// started 10 days ago and set to 15 has ceiling(15 - 10) = 5 days left.
        /// </summary>
        public Tuple<bool,string> UpdateDays(string password, int days)
        {
            if (days<0)
                return new Tuple<bool, string>(false, "days can not be minus");
            var  isExist = PasswordList.Any(s => s.Password == password);
            if (!isExist)
                return new Tuple<bool, string>(false, "password is not exist");
            var p = PasswordList.First(s => s.Password == password);
            if (p.ValidDays == "Forever")
                return new Tuple<bool, string>(false, "cannot update days of forever days");
            p.ValidDays = days.ToString();
            return new Tuple<bool, string>(true, "udpate success");
        }

        /// <summary>
        /// Equal texts return success without checking that the password exists. Otherwise only the
        /// first match is renamed, and only if no other entry already holds the new text. For
        /// example, with entries "0","0", renaming "0" to "5" changes the first one. Renaming the
        /// Forever entry changes the shared ForeverPassword object.
        /// </summary>
        public Tuple<bool, string> UpdatePassword(string oldpassword, string newpassword)
        {
            if (oldpassword == newpassword)
                return new Tuple<bool, string>(true, "update success");
            var isExist = PasswordList.Any(s => s.Password == oldpassword);
            if (!isExist)
                return new Tuple<bool, string>(false, "oldpassword is not exist");
            var one=PasswordList.First(s => s.Password == oldpassword);
            foreach (var p in PasswordList)
            {
                if (p == one)
                {
                    continue;
                }
                if (p.Password == newpassword)
                {
                    return new Tuple<bool, string>(false, "newpasswold is already exist");
                }
            }
            one.Password = newpassword;
            return new Tuple<bool, string>(true, "update success");
        }

        /// <summary>
        /// Changes no state. A Forever entry is valid with int.MaxValue and no message. An entry
        /// with RemainDays of zero or less is reported expired with -1, which covers Used entries
        /// and unused entries whose ValidDays is 0.
        /// </summary>
        public  CheckResult CheckPassword(string password)
        {
            var result = new CheckResult();
          
            var isExist = PasswordList.Any(s => s.Password == password);
            if (!isExist)
            {
                result.IsValid = false;
                result.MessageKey = "password is not exist!";
                return result;
            }
            var p=PasswordList.First(s => s.Password == password);
            if (p.ValidDays == "Forever")
            {

                result.IsValid = true;
                result.RemainDays = int.MaxValue;
                return result;
            }
            if (p.RemainDays <= 0)
            {
                result.IsValid = false;
                result.MessageKey = "password is expire";
                result.RemainDays = -1;
          
                return result;
            }

            result.IsValid = true;
            result.MessageKey = "password is valid";
            result.RemainDays = p.RemainDays;
          
            return result;
        }
        public bool Equal(TimeLockManager t)
        {
           return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Json.NET skips this property. Each read builds a new list with one entity per entry, and
        /// every entity carries the same MAC id and EnterPassword. The lock only excludes other
        /// code that locks the same list object.
        /// </summary>
        [JsonIgnore]
        public List<TimeLockEntity> ToEntity { 
         get
            {
                List<TimeLockEntity> list=new List<TimeLockEntity>();
                lock (PasswordList)
                {
                    for (int i = 0; i < PasswordList.Count; i++)
                    {
                        var entity = new TimeLockEntity()
                        {
                            DeviceID = HardwareHelper.GetMacId(),
                            TimeLockEnter = EnterPassword,
                            TimeLockPassword = PasswordList[i].Password,
                            ValidDays = PasswordList[i].ValidDays
                        };
                        list.Add(entity);
                    }
                }

                return list;

            }
        }

        
        /// <summary>
        /// Get-only and created with the object, so it is never null; its contents are changed in
        /// place.
        /// </summary>
        public List<PasswordInfo> PasswordList { get;} = new List<PasswordInfo>();
        /// <summary>
        /// Copied into every exported entity as TimeLockEnter.
        /// </summary>
        public string EnterPassword { get; set; }="123123";


    }
}
