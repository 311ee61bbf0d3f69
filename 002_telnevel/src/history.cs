/*
 * Keeps a static, size-capped undo list of note edits, each step holding a note, a step type and a
 * typed value. Edits are recorded through Add; Undo steps the shared position back and writes the
 * stored value onto the note, while Redo only advances the position and hands the step back to the
 * caller. Between BeginTransation and EndTransation, steps are buffered, and only the first
 * buffered one enters the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace telnevel
{
    /// <summary>
    /// Base for history entries, so that steps carrying different value types can share one list.
    /// </summary>
    public abstract class NoteStepObject
    {
        protected NoteObject m_Note;
        protected NoteStepType m_Type;
        public NoteObject Note
        {
            get { return m_Note; }
        }
        public NoteStepType Type
        {
            get { return m_Type; }
        }
        public override string ToString()
        {
            return m_Type.ToString() + "-" + m_Note.ToString();
        }
    };

    /// <summary>
    /// The value type must match what Undo casts to for the step type; otherwise the cast yields
    /// null and reading Data throws.
    /// </summary>
    public class NoteStep<T> : NoteStepObject
    {
        T m_Data;
        public T Data
        {
            get { return m_Data; }
        }
        public NoteStep(NoteObject note, NoteStepType type, T data)
        {
            m_Note = note;
            m_Type = type;
            m_Data = data;
        }
    };

    public static class NoteHistory
    {
        static List<NoteStepObject> m_Steps = new List<NoteStepObject>(256);
        static List<NoteStepObject> m_TransationSteps = new List<NoteStepObject>(256);
        static int m_MaxStepCount = 1024;
        /// <summary>
        /// Index of the newest applied step; -1 means nothing can be undone.
        /// </summary>
        static int m_Position = -1;
        static bool m_Enable = true;

        static bool m_Transation = false;
        /// <summary>
        /// Calls do not nest: a second Begin only sets the flag again, and one End closes the
        /// batch.
        /// </summary>
        public static void BeginTransation()
        {
            m_Transation = true;
        }
        /// <summary>
        /// Only the earliest buffered step is recorded, so one undo returns to the state before the
        /// whole batch; later buffered steps are dropped.
        /// </summary>
        public static void EndTransation()
        {
            m_Transation = false;
            if (m_TransationSteps.Count > 0)
            {
                Add(m_TransationSteps[0]);
                m_TransationSteps.Clear();
            }
        }

        /// <summary>
        /// 取得或设置 最大记录条数
        /// </summary>
        public static int MaxStepCount
        {
            get { return m_MaxStepCount; }
            // Trims the oldest steps and shifts the position to match. With 10 steps, position 7
            // and a new maximum of 4, it removes 6 steps and sets the position to 1.
            set
            {
                m_MaxStepCount = Math.Max(0, value);
                if (m_Steps.Count > m_MaxStepCount)
                {
                    int removed = m_Steps.Count - m_MaxStepCount;
                    m_Steps.RemoveRange(0, removed);
                    m_Position = Math.Max(-1, m_Position - removed);
                }
            }
        }

        /// <summary>
        /// Ignored while Undo is restoring values, so restoring does not record new steps.
        /// </summary>
        public static void Add(NoteStepObject stepObj)
        {
            if (!m_Enable)
            {
                return;
            }

            if (m_Transation)
            {
                m_TransationSteps.Add(stepObj);
                return;
            }

            // A new step after undos discards the redo tail. With 5 steps and position 2, steps 3
            // and 4 are removed, and the appended step leaves position 3.
            if (m_Position < m_Steps.Count - 1)
            {
                m_Steps.RemoveRange(m_Position + 1, m_Steps.Count - m_Position - 1);
            }

            m_Steps.Add(stepObj);

            // With a maximum of 0, the new step is removed at once and the position becomes -1.
            if (m_Steps.Count > m_MaxStepCount)
            {
                m_Steps.RemoveRange(0, m_Steps.Count - m_MaxStepCount);
            }

            m_Position = m_Steps.Count - 1;

        }

        public static bool CanUndo
        {
            get { return (m_Position >= 0); }
        }
        public static void Undo()
        {
            // Turns off recording so that setting note properties below does not add steps.
            m_Enable = false;
            if (m_Position < 0)
            {
                m_Enable = true;
                return;
            }
            m_Position -= 1;
            // The step just undone sits one past the new position, where a later Redo will find
            // it.
            NoteStepObject stepObj = m_Steps[m_Position + 1];
            switch (stepObj.Type)
            {
                case NoteStepType.LocationPoint:
                    //modify this location  point
                    stepObj.Note.Location = (stepObj as NoteStep<Point>).Data;
                    break;
                case NoteStepType.Begin:
                    if (stepObj.Note is NoteArrow)
                    {
                        (stepObj.Note as NoteArrow).Begin = (stepObj as NoteStep<Point>).Data;
                    }
                    else if (stepObj.Note is NoteLine)
                    {
                        (stepObj.Note as NoteLine).Begin = (stepObj as NoteStep<Point>).Data;
                    }
                    break;
                case NoteStepType.End:
                    if (stepObj.Note is NoteArrow)
                    {
                        (stepObj.Note as NoteArrow).End = (stepObj as NoteStep<Point>).Data;
                    }
                    else if (stepObj.Note is NoteLine)
                    {
                        (stepObj.Note as NoteLine).End = (stepObj as NoteStep<Point>).Data;
                    }
                    break;
                case NoteStepType.BeginAndEnd:
                    if (stepObj.Note is NoteArrow)
                    {
                        (stepObj.Note as NoteArrow).Begin.Offset((stepObj as NoteStep<Point>).Data);
                        (stepObj.Note as NoteArrow).End.Offset((stepObj as NoteStep<Point>).Data);
                    }
                    break;
                case NoteStepType.BoundRectangle:
                    //modify this bound rectangle
                    stepObj.Note.Bounds = (stepObj as NoteStep<Rectangle>).Data;
                    break;
                case NoteStepType.ForeColor:
                    //modify color
                    stepObj.Note.Color = (stepObj as NoteStep<Color>).Data;
                    break;
                case NoteStepType.PenWidthFloat:
                    stepObj.Note.PenWidth = (stepObj as NoteStep<float>).Data;
                    break;
                case NoteStepType.Rotation:
                    stepObj.Note.Rotation = (stepObj as NoteStep<float>).Data;
                    break;
                // Undoing an addition removes the note; if it was the active note, another is made
                // active first.
                case NoteStepType.NoteAddObject:
                    if (NoteManager.ActivityNote == stepObj.Note)
                    {
                        NoteManager.ActivityNote = NoteManager.GetLastActivityNote();
                    }
                    NoteManager.Remove(stepObj.Note);
                    break;
                // Other step types only move the position back.
                default:
                    break;
            }
            m_Enable = true;
        }

        public static bool CanRedo
        {
            get { return (m_Position < m_Steps.Count - 1); }
        }

        /// <summary>
        /// Does not apply the step; the caller must do that. It throws out of range unless CanRedo
        /// was checked first.
        /// </summary>
        public static NoteStepObject Redo()
        {
            m_Position += 1;
            return m_Steps[m_Position];
        }
    };
}
