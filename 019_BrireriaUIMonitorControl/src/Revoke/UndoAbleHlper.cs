/*
 * Linear undo/redo history of up to five action pairs, with index pointing at the last applied
 * step (-1 when there is none). Add drops any redo tail and trims the oldest steps; Undo and Redo
 * move index back and forth.
 */
using System;
using System.Collections.Generic;

namespace Brireria.UI.MonitorControl.Revoke
{
    /// <summary>
    /// 撤销/重做操作
    /// </summary>
    internal class UndoAbleHlper
    {
        private const int _MaxStepCount = 5;
        private List<Step> _steps = new List<Step>();
        private int index = -1;

        /// <summary>
        /// 撤销操作
        /// </summary>
        public void Undo()
        {
            if (index > _MaxStepCount)
                index = _MaxStepCount;

            if (index <= -1)
                return;

            // Runs the step at index and then moves back, so Redo will replay that same step.
            _steps[index--].Undo();
        }

        /// <summary>
        /// 重做操作
        /// </summary>
        public void Redo()
        {
            if (index >= (_steps.Count - 1))
                return;

            _steps[++index].Redo();
        }

        /// <summary>
        /// 清除步骤
        /// </summary>
        public void Clear()
        {
            _steps.Clear();
            index = -1;
        }

        /// <summary>
        /// 添加步骤
        /// </summary>
        /// <param name="undo"></param>
        /// <param name="redo"></param>
        public void Add(Action undo, Action redo)
        {
            index++;
            if (index < _steps.Count)
            {
                // Adding a new step after undos discards the steps that could have been redone.
                _steps.RemoveRange(index, _steps.Count - index);
            }

            _steps.Add(new Step { Undo = undo, Redo = redo });

            if (_steps.Count > _MaxStepCount)
            {
                // With six steps the oldest one is dropped and index lands on 4, the newest step.
                _steps.RemoveRange(0, _steps.Count - _MaxStepCount);
                index = _MaxStepCount - 1;
            }

        }

        private class Step
        {
            public Action Redo { get; set; }
            public Action Undo { get; set; }
        }
    }
}
