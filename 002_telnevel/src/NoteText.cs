/*
 * Provides a text annotation whose font size is tied to the base PenWidth and scaled by
 * AnnotationScale for drawing. Paint shows the stored Text only while m_HasInputText is false or
 * IsInitMoving is set. A release on an object with empty press bounds, or a double-click, sets
 * that flag; Deactivity clears both flags and requests a refresh.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace telnevel
{
    public class NoteText : NoteObject
    {
        #region 影响文字类型的字体属性
        private Font m_Font = new Font("幼圆", 16);
        private Font m_RenderFont;
        public bool IsInitMoving;
        #endregion

        #region NoteText()构造
        public NoteText() : base() { }
        #endregion

        #region Font 对象的属性 影响文字类型
        public Font Font
        {
            get
            {
                #region 设置及获取Font
                // Size follows PenWidth: width 3 gives 14pt in the regular font, width 4 gives
                // 16pt bold in the other; the font is rebuilt only when the size differs by more
                // than 0.01.
                float size = PenWidth * 2 + 8;

                if (Math.Abs(this.m_Font.Size - size) > 0.01f)
                {
                    if (PenWidth < 4f)
                        m_Font = new Font("宋体", size);
                    else
                        m_Font = new Font("幼圆", size, FontStyle.Bold);

                }

                return this.m_Font;
                #endregion
            }
            set
            {
                // Inverse of the getter's rule: a 20pt font sets PenWidth 6, while any font below
                // 10pt sets 1, after which the getter replaces it with a 10pt font.
                this.m_Font = value;
                //控制字体变大后，边框也变大
                PenWidth = Math.Max(1f, (value.Size - 8f) / 2f);
            }
        }
        #endregion

        private Font RenderFont
        {
            get
            {
                Font font = this.Font;
                float fontSize = font.Size * AnnotationScale;

                // At a scale of about 1 the base font itself is returned; otherwise a scaled copy
                // is cached and rebuilt when size, family or style change, e.g. 16pt at scale 1.5
                // gives 24pt.
                if (Math.Abs(fontSize - font.Size) <= 0.01f)
                    return font;

                if (m_RenderFont == null || Math.Abs(m_RenderFont.Size - fontSize) > 0.01f ||
                    m_RenderFont.FontFamily.Name != font.FontFamily.Name || m_RenderFont.Style != font.Style)
                {
                    if (m_RenderFont != null)
                        m_RenderFont.Dispose();

                    m_RenderFont = new Font(font.FontFamily, fontSize, font.Style, GraphicsUnit.Point);
                }

                return m_RenderFont;
            }
        }

        public override void Paint(Graphics g)
        {
            #region 按指定的笔颜色、Font、区域、文本（InputText）、变量信息、矩形、文本。绘制改文本。
            //在文本输入状态
            //隐藏后才能落笔写的文
            //隐藏文本（InputText）
            if (!m_HasInputText || IsInitMoving)
            {
                Font font = this.RenderFont;
                //小字体用高速模式
                if (font.Size <= 14)
                    g.SmoothingMode = SmoothingMode.HighSpeed;

                //===========================显示的笔墨颜色
                using (Brush brush = new SolidBrush(this.Color))
                {
                    Rectangle textRect = InputTextRectangle;
                    // The layout box is moved 2 px left and widened by twice m_InputTextInflate
                    // plus 8 px before the string is drawn into it.
                    textRect.X -= 2;
                    textRect.Width += 2 * m_InputTextInflate + 8;
                    // paint（绘制） 原文本（Text）
                    g.DrawString(this.Text, font, brush, textRect);
                }
            }
            //在文本输入状态 结束
            #endregion
        }
        #region MouseUp
        public override void MouseUp(MouseEventArgs e)
        {
            #region 在隐藏状态下隐藏 隐藏激活显示 隐藏文本
            base.MouseUp(e);

            if (this.MouseDownBounds.IsEmpty)
                m_HasInputText = true;

            #endregion
        }
        #endregion

        #region MouseDoubleClick鼠标双击（文本输入完成）
        public override void MouseDoubleClick(MouseEventArgs e)
        {
            #region 在隐藏状态下隐藏 隐藏激活显示 隐藏文本
            base.MouseDoubleClick(e);

            if (!m_HasInputText)
                m_HasInputText = true;
            #endregion
        }
        #endregion

        #region Deactivity（隐藏所有状态的显示）
        public override void Deactivity()
        {
            #region 在隐藏状态下隐藏 隐藏激活显示 隐藏文本 (IsInitMoving取消初始化)
            base.Deactivity();

            m_NeedRefresh = true;//活动背景
            m_HasInputText = false;
            IsInitMoving = false;
            #endregion
        }
        #endregion
    }
}
