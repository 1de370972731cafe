/*
 * Keeps one process-wide undo/redo history made of paired delegates and a cursor, and exposes
 * whether undo or redo is possible as change-notifying properties. Undo runs the step at the
 * cursor and moves the cursor back; Redo moves the cursor forward and runs that step. Add records
 * a new step and drops any steps that could still be redone. Each operation then calls SetState to
 * refresh the two flags.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.UndoableHelper
{
    public class UndoableHelper : ViewModelBase
    {
        private class Step
        {
            public Action Redo { get; set; }
            public Action Undo { get; set; }
        }

        private List<Step> _steps = new();
        /// <summary>
        /// Points at the last step that has been applied; -1 means none, and every step after it
        /// can be redone.
        /// </summary>
        private int index = -1;

        private static UndoableHelper _instance;

        public Action<bool> IsUndo;
        public Action<bool> IsRedo;

        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards.
        /// </summary>
        public static UndoableHelper GetInstance()
        {
            _instance ??= new UndoableHelper();
            return _instance;
        }
        private UndoableHelper() { }

        // 撤销
        public void Undo()
        {
            if (index > -1)
            {
                _steps[index--].Undo();
            }
            SetState();
        }

        // 重做
        public void Redo()
        {
            if (index < _steps.Count - 1)
            {
                _steps[++index].Redo();
            }
            SetState();
        }

        public void SetState()
        {
            // Undo is possible when the cursor is at 0 or more; redo is possible when steps exist
            // beyond the cursor.
            IsCanRedo = _steps.Count > 0 && index < _steps.Count - 1;
            IsCanUndo = _steps.Count > 0 && index > -1;
        }

        public void Clear()
        {
            _steps.Clear();
            index = -1;
            SetState();
        }
        /// <summary>
        /// Add does not run either delegate, it only records them. With steps A, B, C after two
        /// undos (index 0), adding D sets index to 1, removes B and C and leaves A, D.
        /// </summary>
        public void Add(Action undo, Action redo)
        {
            index++;
            if (index < _steps.Count)
            {
                _steps.RemoveRange(index, _steps.Count - index);
            }
            _steps.Add(new Step() { Undo = undo, Redo = redo });

            SetState();
        }
        private bool isCanUndo;
        public bool IsCanUndo
        {
            get => isCanUndo;
            set
            {
                isCanUndo = value;
                RaisePropertyChanged(nameof(IsCanUndo));
            }
        }

        private bool isCanRedo;
        public bool IsCanRedo
        {
            get => isCanRedo;
            set
            {
                isCanRedo = value;
                RaisePropertyChanged(nameof(IsCanRedo));
            }
        }
    }
}
