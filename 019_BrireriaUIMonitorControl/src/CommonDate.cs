/*
 * Holds two selectable schedule models nested in the otherwise empty CommonDate view model:
 * WeekSelect has one flag per weekday and MonthSelect has 31 numbered flags. Every flag is a bool
 * written through ViewModelBase.SetProperty, so a view can bind to it and observe changes.
 * WeekSelect listens to its own PropertyChanged event and turns a day back on whenever a change
 * would leave no weekday selected; MonthSelect has no such rule and can be all false. Both
 * implement ICloneable by building a fresh instance and assigning each flag through its setter,
 * giving a separate object that carries the same selection.
 */
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.UI.MonitorControl
{
    /// <summary>
    /// Container view model; its content is the two nested selection types, which are reached as
    /// CommonDate.WeekSelect and CommonDate.MonthSelect and need no instance of this class to be
    /// created.
    /// </summary>
    public class CommonDate : ViewModelBase
    {
        /// <summary>
        /// Nothing is initialised here; the nested types hold all the selection state.
        /// </summary>
        public CommonDate()
        {

        }
        #region 星期选择
        /// <summary>
        /// 星期选择
        /// </summary>
        public class WeekSelect : ViewModelBase, ICloneable
        {
            public Action IsSelectedAllAction;

            /// <summary>
            /// Subscribing to its own PropertyChanged here is what enforces the at-least-one-day
            /// rule, and every instance gets it, including those made by Clone. A new instance
            /// starts with all seven days false, and the rule only reacts to later changes, so that
            /// all-false state lasts until a flag is first set.
            /// </summary>
            public WeekSelect()
            {
                this.PropertyChanged += WeekSelect_PropertyChanged;
            }
            /// <summary>
            /// 对象赋值
            /// </summary>
            /// <returns></returns>
            public object Clone()
            {
                // Builds a separate WeekSelect and copies the seven flags Sunday to Saturday
                // through the public setters, so the copy's own guard sees each assignment. The
                // result is typed as object, so callers cast it back to WeekSelect.
                WeekSelect aim = new WeekSelect();
                aim.IsCheckedSun = IsCheckedSun;
                aim.IsCheckedMon = IsCheckedMon;
                aim.IsCheckedTue = IsCheckedTue;
                aim.IsCheckedWed = IsCheckedWed;
                aim.IsCheckedThu = IsCheckedThu;
                aim.IsCheckedFri = IsCheckedFri;
                aim.IsCheckedSat = IsCheckedSat;
                return aim;
            }

            /// <summary>
            /// Backing field for Sunday; it is written only through the setter, so every change
            /// goes through SetProperty and can reach the guard.
            /// </summary>
            private bool _isCheckedSun;
            /// <summary>
            /// 星期日
            /// </summary>
            public bool IsCheckedSun
            {
                // Getters return the field directly with no defaulting, so a day that was never
                // set reads false.
                get { return _isCheckedSun; }
                // The guard in WeekSelect_PropertyChanged expects the notification for this
                // property under the name "IsCheckedSun".
                set { SetProperty(ref _isCheckedSun, value); }
            }

            private bool _isCheckedMon;

            /// <summary>
            /// Monday flag; it has no summary comment but behaves like the other days, and the
            /// guard matches it under the name "IsCheckedMon".
            /// </summary>
            public bool IsCheckedMon
            {
                get { return _isCheckedMon; }
                set { SetProperty(ref _isCheckedMon, value); }
            }

            private bool _isCheckedTue;
            /// <summary>
            /// 星期二
            /// </summary>
            public bool IsCheckedTue
            {
                get { return _isCheckedTue; }
                set { SetProperty(ref _isCheckedTue, value); }
            }

            private bool _isCheckedWed;
            /// <summary>
            /// 星期三
            /// </summary>
            public bool IsCheckedWed
            {
                get { return _isCheckedWed; }
                set { SetProperty(ref _isCheckedWed, value); }
            }

            private bool _isCheckedThu;
            /// <summary>
            /// 星期四
            /// </summary>
            public bool IsCheckedThu
            {
                get { return _isCheckedThu; }
                set { SetProperty(ref _isCheckedThu, value); }
            }

            private bool _isCheckedFri;
            /// <summary>
            /// 星期五
            /// </summary>
            public bool IsCheckedFri
            {
                get { return _isCheckedFri; }
                set { SetProperty(ref _isCheckedFri, value); }
            }

            private bool _isCheckedSat;
            /// <summary>
            /// 星期六
            /// </summary>
            public bool IsCheckedSat
            {
                get { return _isCheckedSat; }
                // Saturday is the last of the seven flags that IsExitSelect ORs together; adding a
                // weekday flag would need a matching entry there, in Clone and in the switch of
                // the handler.
                set { SetProperty(ref _isCheckedSat, value); }
            }
            #region UI相关

            /// <summary>
            /// 选择完成
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void WeekSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Dispatches on the property name as a plain string, so renaming any IsChecked
                // property without updating its case here silently drops the guard for that day.
                // The cases are not in weekday order, which does not matter because only one case
                // can match a given name.
                switch (e.PropertyName)
                {
                    case "IsCheckedWed":
                        // Worked case: only Wednesday is checked and the user clears it; the
                        // change arrives as "IsCheckedWed", IsExitSelect finds all seven flags
                        // false, and Wednesday is set back to true, so the checkbox springs back
                        // on. If another day were still checked, the clear would stand.
                        if(!IsExitSelect())
                        {
                            // Setting the flag from inside its own change handler can re-enter
                            // this method; by then IsExitSelect returns true, so the re-entry ends
                            // after one extra pass.
                            IsCheckedWed = true;
                        }
                        break;
                    case "IsCheckedTue":
                        if(!IsExitSelect())
                        {
                            IsCheckedTue = true;
                        }
                        break;
                    case "IsCheckedFri":
                        if(!IsExitSelect())
                        {
                            IsCheckedFri = true;
                        }
                        break;
                    case "IsCheckedThu":
                        if(!IsExitSelect())
                        {
                            IsCheckedThu = true;
                        }
                        break;
                    case "IsCheckedSat":
                        if(!IsExitSelect())
                        {
                            IsCheckedSat = true;
                        }
                        break;
                    case "IsCheckedMon":
                        if(!IsExitSelect())
                        {
                            IsCheckedMon = true;
                        }
                        break;
                    case "IsCheckedSun":
                        // Same rule for Sunday: clearing the last selected day restores it,
                        // whichever day that is.
                        if (!IsExitSelect())
                        {
                            IsCheckedSun = true;
                        }
                        break;
                    // Notifications for any other property name are ignored.
                    default:
                        break;
                }
            }

            /// <summary>
            /// 判断是否存在选择
            /// </summary>
            /// <returns></returns>
            private bool IsExitSelect()
            {
                // True when at least one of the seven day flags is set; it reads the current
                // values, so when called from the handler it already sees the change that was just
                // made.
                return IsCheckedFri || IsCheckedMon || IsCheckedSat || IsCheckedSun || IsCheckedThu || IsCheckedTue || IsCheckedWed;
            }


            #endregion

        }

        #endregion
        #region 日期选择


        /// <summary>
        /// 日期选择
        /// </summary>
        public class MonthSelect : ViewModelBase, ICloneable
        {
            /// <summary>
            /// No guard is attached here, so unlike WeekSelect every numbered flag can be cleared,
            /// leaving nothing selected.
            /// </summary>
            public MonthSelect()
            {
            }

            /// <summary>
            /// 对象赋值
            /// </summary>
            /// <returns></returns>
            public object Clone()
            {
                // Copies all 31 flags into a new instance through their setters; the result is
                // typed as object, so callers cast it back to MonthSelect. Any flag added to the
                // class needs a matching line here, or the clone would lose it.
                MonthSelect aim = new MonthSelect();
                aim.IsNo1Selected = IsNo1Selected;
                aim.IsNo2Selected = IsNo2Selected;
                aim.IsNo3Selected = IsNo3Selected;
                aim.IsNo4Selected = IsNo4Selected;
                aim.IsNo5Selected = IsNo5Selected;
                aim.IsNo6Selected = IsNo6Selected;
                aim.IsNo7Selected = IsNo7Selected;
                aim.IsNo8Selected = IsNo8Selected;
                aim.IsNo9Selected = IsNo9Selected;
                aim.IsNo10Selected = IsNo10Selected;
                aim.IsNo11Selected = IsNo11Selected;
                aim.IsNo12Selected = IsNo12Selected;
                aim.IsNo13Selected = IsNo13Selected;
                aim.IsNo14Selected = IsNo14Selected;
                aim.IsNo15Selected = IsNo15Selected;
                aim.IsNo16Selected = IsNo16Selected;
                aim.IsNo17Selected = IsNo17Selected;
                aim.IsNo18Selected = IsNo18Selected;
                aim.IsNo19Selected = IsNo19Selected;
                aim.IsNo20Selected = IsNo20Selected;
                aim.IsNo21Selected = IsNo21Selected;
                aim.IsNo22Selected = IsNo22Selected;
                aim.IsNo23Selected = IsNo23Selected;
                aim.IsNo24Selected = IsNo24Selected;
                aim.IsNo25Selected = IsNo25Selected;
                aim.IsNo26Selected = IsNo26Selected;
                aim.IsNo27Selected = IsNo27Selected;
                aim.IsNo28Selected = IsNo28Selected;
                aim.IsNo29Selected = IsNo29Selected;
                aim.IsNo30Selected = IsNo30Selected;
                // No validation happens during the copy: any combination of the 31 flags,
                // including all false or all true, is reproduced as it is.
                aim.IsNo31Selected = IsNo31Selected;
                return aim;
            }

            /// <summary>
            /// 序号1
            /// </summary>
            private bool _isNo1Selected;

            /// <summary>
            /// 序号1
            /// </summary>
            public bool IsNo1Selected
            {
                get { return _isNo1Selected; }
                // Each numbered setter passes its backing field by ref to SetProperty, the same
                // pattern as the weekday flags; the this. qualifier makes no difference to the
                // result.
                set { SetProperty(ref this._isNo1Selected, value); }
            }

            /// <summary>
            /// 序号2
            /// </summary>
            private bool _isNo2Selected;

            /// <summary>
            /// 序号2
            /// </summary>
            public bool IsNo2Selected
            {
                get { return _isNo2Selected; }
                set { SetProperty(ref this._isNo2Selected, value); }
            }

            /// <summary>
            /// 序号3
            /// </summary>
            private bool _isNo3Selected;

            /// <summary>
            /// 序号3
            /// </summary>
            public bool IsNo3Selected
            {
                get { return _isNo3Selected; }
                set { SetProperty(ref this._isNo3Selected, value); }
            }

            /// <summary>
            /// 序号4
            /// </summary>
            private bool _isNo4Selected;

            /// <summary>
            /// 序号4
            /// </summary>
            public bool IsNo4Selected
            {
                get { return _isNo4Selected; }
                set { SetProperty(ref this._isNo4Selected, value); }
            }

            /// <summary>
            /// 序号5
            /// </summary>
            private bool _isNo5Selected;

            /// <summary>
            /// 序号5
            /// </summary>
            public bool IsNo5Selected
            {
                get { return _isNo5Selected; }
                set { SetProperty(ref this._isNo5Selected, value); }
            }

            /// <summary>
            /// 序号6
            /// </summary>
            private bool _isNo6Selected;

            /// <summary>
            /// 序号6
            /// </summary>
            public bool IsNo6Selected
            {
                get { return _isNo6Selected; }
                set { SetProperty(ref this._isNo6Selected, value); }
            }

            /// <summary>
            /// 序号7
            /// </summary>
            private bool _isNo7Selected;

            /// <summary>
            /// 序号7
            /// </summary>
            public bool IsNo7Selected
            {
                get { return _isNo7Selected; }
                set { SetProperty(ref this._isNo7Selected, value); }
            }

            /// <summary>
            /// 序号8
            /// </summary>
            private bool _isNo8Selected;

            /// <summary>
            /// 序号8
            /// </summary>
            public bool IsNo8Selected
            {
                get { return _isNo8Selected; }
                set { SetProperty(ref this._isNo8Selected, value); }
            }

            /// <summary>
            /// 序号9
            /// </summary>
            private bool _isNo9Selected;

            /// <summary>
            /// 序号9
            /// </summary>
            public bool IsNo9Selected
            {
                get { return _isNo9Selected; }
                set { SetProperty(ref this._isNo9Selected, value); }
            }

            /// <summary>
            /// 序号10
            /// </summary>
            private bool _isNo10Selected;

            /// <summary>
            /// 序号10
            /// </summary>
            public bool IsNo10Selected
            {
                get { return _isNo10Selected; }
                set { SetProperty(ref this._isNo10Selected, value); }
            }

            /// <summary>
            /// 序号11
            /// </summary>
            private bool _isNo11Selected;

            /// <summary>
            /// 序号11
            /// </summary>
            public bool IsNo11Selected
            {
                get { return _isNo11Selected; }
                set { SetProperty(ref this._isNo11Selected, value); }
            }

            /// <summary>
            /// 序号12
            /// </summary>
            private bool _isNo12Selected;

            /// <summary>
            /// 序号12
            /// </summary>
            public bool IsNo12Selected
            {
                get { return _isNo12Selected; }
                set { SetProperty(ref this._isNo12Selected, value); }
            }

            /// <summary>
            /// 序号13
            /// </summary>
            private bool _isNo13Selected;

            /// <summary>
            /// 序号13
            /// </summary>
            public bool IsNo13Selected
            {
                get { return _isNo13Selected; }
                set { SetProperty(ref this._isNo13Selected, value); }
            }

            /// <summary>
            /// 序号14
            /// </summary>
            private bool _isNo14Selected;

            /// <summary>
            /// 序号14
            /// </summary>
            public bool IsNo14Selected
            {
                get { return _isNo14Selected; }
                set { SetProperty(ref this._isNo14Selected, value); }
            }

            /// <summary>
            /// 序号15
            /// </summary>
            private bool _isNo15Selected;

            /// <summary>
            /// 序号15
            /// </summary>
            public bool IsNo15Selected
            {
                get { return _isNo15Selected; }
                set { SetProperty(ref this._isNo15Selected, value); }
            }

            /// <summary>
            /// 序号16
            /// </summary>
            private bool _isNo16Selected;

            /// <summary>
            /// 序号16
            /// </summary>
            public bool IsNo16Selected
            {
                get { return _isNo16Selected; }
                set { SetProperty(ref this._isNo16Selected, value); }
            }

            /// <summary>
            /// 序号17
            /// </summary>
            private bool _isNo17Selected;

            /// <summary>
            /// 序号17
            /// </summary>
            public bool IsNo17Selected
            {
                get { return _isNo17Selected; }
                set { SetProperty(ref this._isNo17Selected, value); }
            }

            /// <summary>
            /// 序号18
            /// </summary>
            private bool _isNo18Selected;

            /// <summary>
            /// 序号18
            /// </summary>
            public bool IsNo18Selected
            {
                get { return _isNo18Selected; }
                set { SetProperty(ref this._isNo18Selected, value); }
            }

            /// <summary>
            /// 序号19
            /// </summary>
            private bool _isNo19Selected;

            /// <summary>
            /// 序号19
            /// </summary>
            public bool IsNo19Selected
            {
                get { return _isNo19Selected; }
                set { SetProperty(ref this._isNo19Selected, value); }
            }

            /// <summary>
            /// 序号20
            /// </summary>
            private bool _isNo20Selected;

            /// <summary>
            /// 序号20
            /// </summary>
            public bool IsNo20Selected
            {
                get { return _isNo20Selected; }
                set { SetProperty(ref this._isNo20Selected, value); }
            }

            /// <summary>
            /// 序号21
            /// </summary>
            private bool _isNo21Selected;

            /// <summary>
            /// 序号21
            /// </summary>
            public bool IsNo21Selected
            {
                get { return _isNo21Selected; }
                set { SetProperty(ref this._isNo21Selected, value); }
            }

            /// <summary>
            /// 序号22
            /// </summary>
            private bool _isNo22Selected;

            /// <summary>
            /// 序号22
            /// </summary>
            public bool IsNo22Selected
            {
                get { return _isNo22Selected; }
                set { SetProperty(ref this._isNo22Selected, value); }
            }

            /// <summary>
            /// 序号23
            /// </summary>
            private bool _isNo23Selected;

            /// <summary>
            /// 序号23
            /// </summary>
            public bool IsNo23Selected
            {
                get { return _isNo23Selected; }
                set { SetProperty(ref this._isNo23Selected, value); }
            }

            /// <summary>
            /// 序号24
            /// </summary>
            private bool _isNo24Selected;

            /// <summary>
            /// 序号24
            /// </summary>
            public bool IsNo24Selected
            {
                get { return _isNo24Selected; }
                set { SetProperty(ref this._isNo24Selected, value); }
            }

            /// <summary>
            /// 序号25
            /// </summary>
            private bool _isNo25Selected;

            /// <summary>
            /// 序号25
            /// </summary>
            public bool IsNo25Selected
            {
                get { return _isNo25Selected; }
                set { SetProperty(ref this._isNo25Selected, value); }
            }

            /// <summary>
            /// 序号26
            /// </summary>
            private bool _isNo26Selected;

            /// <summary>
            /// 序号26
            /// </summary>
            public bool IsNo26Selected
            {
                get { return _isNo26Selected; }
                set { SetProperty(ref this._isNo26Selected, value); }
            }

            /// <summary>
            /// 序号27
            /// </summary>
            private bool _isNo27Selected;

            /// <summary>
            /// 序号27
            /// </summary>
            public bool IsNo27Selected
            {
                get { return _isNo27Selected; }
                set { SetProperty(ref this._isNo27Selected, value); }
            }

            /// <summary>
            /// 序号28
            /// </summary>
            private bool _isNo28Selected;

            /// <summary>
            /// 序号28
            /// </summary>
            public bool IsNo28Selected
            {
                get { return _isNo28Selected; }
                set { SetProperty(ref this._isNo28Selected, value); }
            }

            /// <summary>
            /// 序号29
            /// </summary>
            private bool _isNo29Selected;

            /// <summary>
            /// 序号29
            /// </summary>
            public bool IsNo29Selected
            {
                get { return _isNo29Selected; }
                set { SetProperty(ref this._isNo29Selected, value); }
            }

            /// <summary>
            /// 序号30
            /// </summary>
            private bool _isNo30Selected;

            /// <summary>
            /// 序号30
            /// </summary>
            public bool IsNo30Selected
            {
                get { return _isNo30Selected; }
                set { SetProperty(ref this._isNo30Selected, value); }
            }

            /// <summary>
            /// 序号31
            /// </summary>
            private bool _isNo31Selected;

            /// <summary>
            /// 序号31
            /// </summary>
            public bool IsNo31Selected
            {
                get { return _isNo31Selected; }
                // Last numbered flag; the numbers run from 1 to 31 with no zero entry.
                set { SetProperty(ref this._isNo31Selected, value); }
            }
        }
        #endregion

    }
}
