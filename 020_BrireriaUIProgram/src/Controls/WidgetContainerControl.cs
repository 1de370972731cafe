/*
 * Builds a decorative frame of repeated small shapes along the four edges of a templated control,
 * and switches between hosted content and a text view. Applying the template, or changing
 * BorderWidth, BorderType, BorderForColor, BorderBackColor or ShowUCBackground, calls FlushBorder.
 * FlushBorder clears the four side collections and refills each one with a single StackPanel of
 * Border pieces, sized from the control's width and height. InitBorder creates each piece and
 * paints its Background with a DrawingBrush whose geometry depends on the type. The collection
 * properties hold the finished pieces, and setting ShowUC flips the two visibility properties.
 */
using Brireria.Core.Program.Models.Enums;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.Program.Controls
{
    public class WidgetContainerControl : Control
    {
        public WidgetContainerControl()
        {
            // The registered default of each collection property is one instance shared by every
            // control. Giving each control its own collections keeps one control's FlushBorder
            // from clearing another control's pieces.
            SetValue(BorderListProperty, new ObservableCollection<StackPanel>());
            SetValue(BorderRightListProperty, new ObservableCollection<StackPanel>());
            SetValue(BorderBottomListProperty, new ObservableCollection<StackPanel>());
            SetValue(BorderTopListProperty, new ObservableCollection<StackPanel>());
        }

        /// <summary>
        /// Gap between small pieces. It is also part of the step used to count them. Because it is
        /// static, every instance uses the same value.
        /// </summary>
        private static int BorderMargin { get; set; } = 5;

        /// <summary>
        /// 形状的宽度/高度
        /// </summary>
        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
        /// <summary>
        /// 形状的宽度/高度
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty = DependencyProperty.Register("BorderWidth", typeof(int), typeof(WidgetContainerControl), new PropertyMetadata(0, new PropertyChangedCallback(valueBorderWidthPropertyChangedCallback)));
        /// <summary>
        /// FlushBorder writes BorderWidth itself, so this callback can run nested inside a
        /// FlushBorder call.
        /// </summary>
        private static void valueBorderWidthPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ucTabTextButton = (WidgetContainerControl)d;
            FlushBorder(ucTabTextButton);
        }

        /// <summary>
        /// 形状的类型
        /// </summary>
        public int BorderType
        {
            get { return (int)GetValue(BorderTypeProperty); }
            set { SetValue(BorderTypeProperty, value); }
        }
        /// <summary>
        /// 形状的类型
        /// </summary>
        public static readonly DependencyProperty BorderTypeProperty = DependencyProperty.Register("BorderType", typeof(int), typeof(WidgetContainerControl), new PropertyMetadata(0, new PropertyChangedCallback(valueBorderTypeChangedCallback)));
        /// <summary>
        /// A type of 0 or below turns the frame off (see FlushBorder).
        /// </summary>
        private static void valueBorderTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ucTabTextButton = (WidgetContainerControl)d;
            FlushBorder(ucTabTextButton);
        }

        /// <summary>
        /// 形状的颜色
        /// </summary>
        public string BorderForColor
        {
            get { return (string)GetValue(BorderForColorProperty); }
            set { SetValue(BorderForColorProperty, value); }
        }
        /// <summary>
        /// 形状的颜色
        /// </summary>
        public static readonly DependencyProperty BorderForColorProperty = DependencyProperty.Register("BorderForColor", typeof(string), typeof(WidgetContainerControl), new PropertyMetadata(null, new PropertyChangedCallback(valueBorderForColorChangedCallback)));
        /// <summary>
        /// Each piece gets its own brush when it is created, so a new color needs a full rebuild.
        /// </summary>
        private static void valueBorderForColorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ucTabTextButton = (WidgetContainerControl)d;
            FlushBorder(ucTabTextButton);
        }

        /// <summary>
        /// 形状为图片时，图片路径
        /// </summary>
        public string BorderSource
        {
            // BorderSource registers no change callback. A new path is only read on the next
            // rebuild started by another property.
            get { return (string)GetValue(BorderSourceProperty); }
            set { SetValue(BorderSourceProperty, value); }
        }
        /// <summary>
        /// 形状为图片时，图片路径
        /// </summary>
        public static readonly DependencyProperty BorderSourceProperty = DependencyProperty.Register("BorderSource", typeof(string), typeof(WidgetContainerControl), new PropertyMetadata(null, null));


        /// <summary>
        /// 形状的背景颜色
        /// </summary>
        public string BorderBackColor
        {
            get { return (string)GetValue(BorderBackColorProperty); }
            set { SetValue(BorderBackColorProperty, value); }
        }
        /// <summary>
        /// 形状的背景颜色
        /// </summary>
        public static readonly DependencyProperty BorderBackColorProperty = DependencyProperty.Register("BorderBackColor", typeof(string), typeof(WidgetContainerControl), new PropertyMetadata(null, new PropertyChangedCallback(valueBorderBackColorChangedCallback)));
        /// <summary>
        /// Changing the background color also rebuilds every piece.
        /// </summary>
        private static void valueBorderBackColorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ucTabTextButton = (WidgetContainerControl)d;
            FlushBorder(ucTabTextButton);
        }

        /// <summary>
        /// 组合的形状列表-左
        /// </summary>
        public ObservableCollection<StackPanel> BorderList
        {
            // After FlushBorder this holds one vertical StackPanel of left-side pieces, or nothing
            // when the frame is off.
            get { return (ObservableCollection<StackPanel>)GetValue(BorderListProperty); }
            set { SetValue(BorderListProperty, value); }
        }
        /// <summary>
        /// 组合的形状列表-左
        /// </summary>
        public static readonly DependencyProperty BorderListProperty = DependencyProperty.Register("BorderList", typeof(ObservableCollection<StackPanel>), typeof(WidgetContainerControl), new PropertyMetadata(new ObservableCollection<StackPanel>(), null));

        /// <summary>
        /// 组合的形状列表-右
        /// </summary>
        public ObservableCollection<StackPanel> BorderRightList
        {
            // After FlushBorder this holds one vertical StackPanel of right-side pieces, or
            // nothing.
            get { return (ObservableCollection<StackPanel>)GetValue(BorderRightListProperty); }
            set { SetValue(BorderRightListProperty, value); }
        }
        /// <summary>
        /// 组合的形状列表-右
        /// </summary>
        public static readonly DependencyProperty BorderRightListProperty = DependencyProperty.Register("BorderRightList", typeof(ObservableCollection<StackPanel>), typeof(WidgetContainerControl), new PropertyMetadata(new ObservableCollection<StackPanel>(), null));

        /// <summary>
        /// 组合的形状列表-下
        /// </summary>
        public ObservableCollection<StackPanel> BorderBottomList
        {
            // After FlushBorder this holds one horizontal StackPanel of bottom pieces, or nothing.
            get { return (ObservableCollection<StackPanel>)GetValue(BorderBottomListProperty); }
            set { SetValue(BorderBottomListProperty, value); }
        }
        /// <summary>
        /// 组合的形状列表-下
        /// </summary>
        public static readonly DependencyProperty BorderBottomListProperty = DependencyProperty.Register("BorderBottomList", typeof(ObservableCollection<StackPanel>), typeof(WidgetContainerControl), new PropertyMetadata(new ObservableCollection<StackPanel>(), null));

        /// <summary>
        /// 组合的形状列表-上
        /// </summary>
        public ObservableCollection<StackPanel> BorderTopList
        {
            // After FlushBorder this holds one horizontal StackPanel of top pieces, or nothing.
            get { return (ObservableCollection<StackPanel>)GetValue(BorderTopListProperty); }
            set { SetValue(BorderTopListProperty, value); }
        }
        /// <summary>
        /// 组合的形状列表-上
        /// </summary>
        public static readonly DependencyProperty BorderTopListProperty = DependencyProperty.Register("BorderTopList", typeof(ObservableCollection<StackPanel>), typeof(WidgetContainerControl), new PropertyMetadata(new ObservableCollection<StackPanel>(), null));


        /// <summary>
        /// Builds the pieces once the template is applied. With no explicit size and no layout pass
        /// yet, Width is NaN and ActualWidth is 0. The count formula then gives 1 piece per side.
        /// </summary>
        public override void OnApplyTemplate()
        {
            FlushBorder(this);
        }

        /// <summary>
        /// 根据宽度、高度、类型    生成对应的形状集合
        /// </summary>
        public static void FlushBorder(WidgetContainerControl wcc)
        {
            // A type of 0 or below empties all four lists and resets BorderWidth to 0. If
            // BorderWidth was not already 0, that assignment raises its callback, which re-enters
            // here with the same type and clears again.
            if (wcc.BorderType <= 0)
            {
                wcc.BorderTopList.Clear();
                wcc.BorderList.Clear();
                wcc.BorderRightList.Clear();
                wcc.BorderBottomList.Clear();

                wcc.BorderWidth = 0;

                return;
            }

            if (wcc.BorderWidth == 0)
            {
                // A width of 0 with a positive type falls back to 1. This assignment raises the
                // BorderWidth callback, so FlushBorder runs nested with width 1 and builds the
                // pieces. This call then carries on and builds them again.
                wcc.BorderWidth = 1;
            }
            // Only a negative width reaches this branch. It clears the lists but leaves
            // BorderWidth as it is.
            if (wcc.BorderWidth < 1)
            {
                wcc.BorderTopList.Clear();
                wcc.BorderList.Clear();
                wcc.BorderRightList.Clear();
                wcc.BorderBottomList.Clear();
                return;
            }

            // An explicit Width or Height wins. ActualWidth/ActualHeight is used when the
            // explicit value is 0 or unset (NaN).
            double w = wcc.Width;
            double h = wcc.Height;

            if (w == 0 || double.IsNaN(w))
            {
                w = wcc.ActualWidth;
            }
            if (h == 0 || double.IsNaN(h))
            {
                h = wcc.ActualHeight;
            }

            // Pieces per side is the edge length divided by the step (piece size plus
            // BorderMargin), truncated, plus one so the pieces reach the end of the edge. Example:
            // h = 100 and BorderWidth = 5 give 100 / 10 = 10, plus 1 = 11 pieces on left and
            // right. w = 200 gives 21 on top and bottom. Truncation means h = 105 still gives 11.
            var LeftRightNeedCount = (int)(h / (wcc.BorderWidth + BorderMargin)) + 1;
            var TopBottomNeedCount = (int)(w / (wcc.BorderWidth + BorderMargin)) + 1;


            // The lists are cleared before refilling, so repeated calls replace the pieces rather
            // than adding to them.
            wcc.BorderTopList.Clear();
            wcc.BorderList.Clear();
            wcc.BorderRightList.Clear();
            wcc.BorderBottomList.Clear();

            // Top and bottom rows stack horizontally. Left and right use the StackPanel default,
            // vertical. Each list ends with exactly one panel.
            StackPanel StackPanelTop = new StackPanel();
            StackPanelTop.Orientation = Orientation.Horizontal;
            wcc.BorderTopList.Add(StackPanelTop);

            StackPanel StackPanelBottom = new StackPanel();
            StackPanelBottom.Orientation = Orientation.Horizontal;
            wcc.BorderBottomList.Add(StackPanelBottom);


            StackPanel StackPanelLeft = new StackPanel();
            wcc.BorderList.Add(StackPanelLeft);

            StackPanel StackPanelRight = new StackPanel();
            wcc.BorderRightList.Add(StackPanelRight);

            // The switch has only a default branch, so every positive type runs the same four
            // loops. The type only changes sizes, margins and rotation inside them.
            switch (wcc.BorderType)
            {
                default:

                    // Top row. LeftRightRect gets one bar and the loop stops. Types above 5 get
                    // the frame thickness as height and no gap. Other types get square pieces with
                    // BorderMargin to their left.
                    for (int TopItem = 0; TopItem < TopBottomNeedCount; TopItem++)
                    {
                        //上边的覆盖块
                        Border bt = InitBorder(wcc.BorderType, wcc.BorderForColor, wcc.BorderSource, (int)Direction.Top);
                        if (wcc.BorderType == (int)WidgetTypeEnum.LeftRightRect)
                        {
                            bt.Height = wcc.BorderWidth;
                            // Half the control's width: w = 200 gives a bar 100 wide. The break
                            // leaves this as the only top piece.
                            bt.Width = w / 2;
                            StackPanelTop.Children.Add(bt);
                            break;
                        }
                        else if (wcc.BorderType > 5)
                        {
                            bt.Height = wcc.BorderWidth;
                            bt.Margin = new Thickness(0);
                        }
                        else
                        {
                            bt.Height = wcc.BorderWidth;
                            // Example: BorderWidth = 5 gives 5 by 5 pieces with 5 between them.
                            // That is the 10-unit step used in the count.
                            bt.Width = wcc.BorderWidth;
                            bt.Margin = new Thickness(BorderMargin, 0, 0, 0);
                        }
                        StackPanelTop.Children.Add(bt);
                    }

                    // The bottom row mirrors the top. Its LeftRightRect bar is set to align right.
                    for (int BottomItem = 0; BottomItem < TopBottomNeedCount; BottomItem++)
                    {
                        //下边的覆盖块
                        Border bt = InitBorder(wcc.BorderType, wcc.BorderForColor, wcc.BorderSource, (int)Direction.Bottom);
                        if (wcc.BorderType == (int)WidgetTypeEnum.LeftRightRect)
                        {
                            bt.Height = wcc.BorderWidth;
                            bt.Width = w / 2;
                            bt.HorizontalAlignment = HorizontalAlignment.Right;
                            StackPanelBottom.Children.Add(bt);
                            break;
                        }
                        else if (wcc.BorderType > 5)
                        {
                            bt.Height = wcc.BorderWidth;
                            bt.Margin = new Thickness(0);
                        }
                        else
                        {
                            bt.Height = wcc.BorderWidth;
                            bt.Width = wcc.BorderWidth;
                            bt.Margin = new Thickness(BorderMargin, 0, 0, 0);

                            if (wcc.BorderType == (int)WidgetTypeEnum.Trangle)
                            {
                                TransformGroup tg = new TransformGroup();
                                // Triangles turn 180 degrees about their centre (BorderWidth / 2,
                                // for example 2.5 for width 5). The downward tip used on the top
                                // row then points up, into the control.
                                RotateTransform rt = new RotateTransform(180, wcc.BorderWidth / 2.0, wcc.BorderWidth / 2.0);
                                tg.Children.Add(rt);
                                bt.RenderTransform = tg;
                            }
                        }
                        StackPanelBottom.Children.Add(bt);
                    }

                    // Left column. LeftRightRect gets one bar half the control's height, aligned
                    // to the bottom. Square-style pieces stack with BorderMargin above each one.
                    for (int LeftItem = 0; LeftItem < LeftRightNeedCount; LeftItem++)
                    {
                        //左边的覆盖块
                        Border bl = InitBorder(wcc.BorderType, wcc.BorderForColor, wcc.BorderSource, (int)Direction.Left);
                        if (wcc.BorderType == (int)WidgetTypeEnum.LeftRightRect)
                        {
                            // Half the height: h = 100 gives a bar 50 tall. The break leaves this
                            // as the only left piece.
                            bl.Height = h / 2;
                            bl.Width = wcc.BorderWidth;
                            bl.VerticalAlignment = VerticalAlignment.Bottom;
                            StackPanelLeft.Children.Add(bl);
                            break;
                        }
                        else if (wcc.BorderType > 5)
                        {
                            bl.Width = wcc.BorderWidth;
                            bl.Margin = new Thickness(0);
                            if (LeftItem > h / bl.Height + 1)
                                break;
                        }
                        else
                        {
                            bl.Height = wcc.BorderWidth;
                            bl.Width = wcc.BorderWidth;
                            bl.Margin = new Thickness(0, BorderMargin, 0, 0);
                            if (wcc.BorderType == (int)WidgetTypeEnum.Trangle)
                            {
                                TransformGroup tg = new TransformGroup();
                                // A 270-degree clockwise turn makes the downward triangle point
                                // right, into the control.
                                RotateTransform rt = new RotateTransform(270, wcc.BorderWidth / 2.0, wcc.BorderWidth / 2.0);
                                tg.Children.Add(rt);
                                bl.RenderTransform = tg;
                            }
                        }
                        StackPanelLeft.Children.Add(bl);
                    }
                    // The right column mirrors the left. Its LeftRightRect bar has no vertical
                    // alignment set.
                    for (int RightItem = 0; RightItem < LeftRightNeedCount; RightItem++)
                    {
                        //右边的覆盖块
                        Border br = InitBorder(wcc.BorderType, wcc.BorderForColor, wcc.BorderSource, (int)Direction.Right);
                        if (wcc.BorderType == (int)WidgetTypeEnum.LeftRightRect)
                        {
                            br.Height = h / 2;
                            br.Width = wcc.BorderWidth;
                            StackPanelRight.Children.Add(br);
                            break;
                        }
                        else if (wcc.BorderType > 5)
                        {
                            br.Width = wcc.BorderWidth;
                            br.Margin = new Thickness(0);
                            if (RightItem > h / br.Height + 1)
                                break;
                        }
                        else
                        {
                            br.Height = wcc.BorderWidth;
                            br.Width = wcc.BorderWidth;
                            br.Margin = new Thickness(0, BorderMargin, 0, 0);
                            if (wcc.BorderType == (int)WidgetTypeEnum.Trangle)
                            {
                                TransformGroup tg = new TransformGroup();
                                // A 90-degree clockwise turn makes the downward triangle point
                                // left, into the control. All four sides then point inward.
                                RotateTransform rt = new RotateTransform(90, wcc.BorderWidth / 2.0, wcc.BorderWidth / 2.0);
                                tg.Children.Add(rt);
                                br.RenderTransform = tg;
                            }
                        }
                        StackPanelRight.Children.Add(br);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds one shape Border. The brush is parsed first for every type, so an invalid
        /// forColor fails here even on the image path; a null forColor gives no brush.
        /// </summary>
        private static Border InitBorder(int key, string forColor, string imgPath = null, int direction = 0)
        {
            // Every call creates its own Border, converter and brush, so no two pieces share a
            // brush instance.
            Border bor = new Border();
            BrushConverter converter = new BrushConverter();
            Brush brush = forColor == null ? null : (Brush)converter.ConvertFromString(forColor);

            // Any type without its own case, including values outside the listed enum members,
            // leaves Background unset. Its branch only works out an image path.
            switch (key)
            {
                default:
                    // The path is only reworked when it names an existing file. Right, Bottom and
                    // Left point into a folder named after the rotation angle next to the file:
                    // img\a.png on the right becomes img\90\a.png. Top and other directions keep
                    // the path unchanged.
                    if (!string.IsNullOrWhiteSpace(imgPath) && System.IO.File.Exists(imgPath))//不为空，且 存在文件
                    {
                        switch (direction)
                        {
                            default:
                                break;
                            case (int)Direction.Right:
                                imgPath = System.IO.Path.Combine(
                                       System.IO.Path.GetDirectoryName(imgPath), "90", System.IO.Path.GetFileName(imgPath));
                                break;

                            case (int)Direction.Bottom:
                                imgPath = System.IO.Path.Combine(
                                        System.IO.Path.GetDirectoryName(imgPath), "180", System.IO.Path.GetFileName(imgPath));
                                break;

                            case (int)Direction.Left:
                                imgPath = System.IO.Path.Combine(
                                       System.IO.Path.GetDirectoryName(imgPath), "270", System.IO.Path.GetFileName(imgPath));
                                break;

                        }

                    }
                    break;

                case (int)WidgetTypeEnum.Square:
                    // A plus-shaped outline on a 9 by 9 grid. The DrawingBrush stretches it to the
                    // piece's size.
                    GeometryDrawing gd_square = new GeometryDrawing();
                    gd_square.Geometry = Geometry.Parse("M 3,0 6,0 6,3 9,3 9,6 6,6 6,9 3,9 3,6 0,6 0,3 3,3");
                    gd_square.Brush = brush;
                    DrawingGroup dg_square = new DrawingGroup();
                    dg_square.Children.Add(gd_square);
                    DrawingBrush d_square = new DrawingBrush();
                    d_square.Drawing = dg_square;
                    bor.Background = d_square;
                    break;

                case (int)WidgetTypeEnum.round:
                    //椭圆
                    EllipseGeometry eg_round = new EllipseGeometry();
                    eg_round.RadiusX = 0.2;
                    eg_round.RadiusY = 0.45;
                    eg_round.Center = Point.Parse("0.5 0.5");
                    GeometryDrawing gd_round = new GeometryDrawing();
                    gd_round.Geometry = eg_round;
                    gd_round.Brush = brush;
                    DrawingBrush d_round = new DrawingBrush();
                    d_round.Drawing = gd_round;
                    bor.Background = d_round;
                    break;

                case (int)WidgetTypeEnum.Trangle:
                    //三角形
                    GeometryDrawing gd_trangle = new GeometryDrawing();
                    gd_trangle.Geometry = Geometry.Parse("M 0,0 L 10,0 5,10 z");
                    gd_trangle.Brush = brush;
                    DrawingBrush d_trangle = new DrawingBrush();
                    d_trangle.Drawing = gd_trangle;
                    bor.Background = d_trangle;
                    break;

                case (int)WidgetTypeEnum.Rectangle:
                    //矩形
                    RectangleGeometry rg_Rectangle = new RectangleGeometry();
                    rg_Rectangle.Rect = Rect.Parse("0 0 1 1");
                    GeometryDrawing gd_Rectangle = new GeometryDrawing();
                    gd_Rectangle.Geometry = rg_Rectangle;
                    gd_Rectangle.Brush = brush;
                    DrawingBrush d_Rectangle = new DrawingBrush();
                    d_Rectangle.Drawing = gd_Rectangle;
                    bor.Background = d_Rectangle;
                    break;

                case (int)WidgetTypeEnum.LeftRightRect:
                    //矩形
                    RectangleGeometry rg_LeftRightRect = new RectangleGeometry();
                    rg_LeftRightRect.Rect = Rect.Parse("0 0 1 1");
                    GeometryDrawing gd_LeftRightRect = new GeometryDrawing();
                    gd_LeftRightRect.Geometry = rg_LeftRightRect;
                    gd_LeftRightRect.Brush = brush;
                    DrawingBrush d_LeftRightRect = new DrawingBrush();
                    d_LeftRightRect.Drawing = gd_LeftRightRect;
                    bor.Background = d_LeftRightRect;
                    break;
            }
            // With a null forColor the geometry has no brush, so shaped pieces draw nothing
            // visible.
            return bor;
        }

        private static void DrawingBackgroud()
        {

        }



        public Visibility ShowUCVisibility
        {
            get { return (Visibility)GetValue(ShowUCVisibilityProperty); }
            set { SetValue(ShowUCVisibilityProperty, value); }
        }
        public static readonly DependencyProperty ShowUCVisibilityProperty = DependencyProperty.Register("ShowUCVisibility", typeof(Visibility), typeof(WidgetContainerControl), new PropertyMetadata(Visibility.Visible));

        public Visibility ShowTextVisibility
        {
            get { return (Visibility)GetValue(ShowTextVisibilityProperty); }
            set { SetValue(ShowTextVisibilityProperty, value); }
        }
        public static readonly DependencyProperty ShowTextVisibilityProperty = DependencyProperty.Register("ShowTextVisibility", typeof(Visibility), typeof(WidgetContainerControl), new PropertyMetadata(Visibility.Visible));

        public string ShowUCBackground
        {
            get { return (string)GetValue(ShowUCBackgroundProperty); }
            set { SetValue(ShowUCBackgroundProperty, value); }
        }
        public static readonly DependencyProperty ShowUCBackgroundProperty = DependencyProperty.Register("ShowUCBackground", typeof(string), typeof(WidgetContainerControl), new PropertyMetadata(null, new PropertyChangedCallback(valueShowUCBackgroundChangedCallback)));
        /// <summary>
        /// Changing this value also rebuilds the border pieces.
        /// </summary>
        private static void valueShowUCBackgroundChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ucTabTextButton = (WidgetContainerControl)d;
            FlushBorder(ucTabTextButton);
        }


        public object ShowUC
        {
            get { return GetValue(ShowUCProperty); }
            set { SetValue(ShowUCProperty, value); }
        }
        public static readonly DependencyProperty ShowUCProperty = DependencyProperty.Register("ShowUC", typeof(object), typeof(WidgetContainerControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(valueChangedCallback)));
        /// <summary>
        /// A non-null ShowUC shows the hosted content and hides the text. Null does the reverse.
        /// The default is null and the callback fires only on change, so both stay Visible until
        /// ShowUC is first set.
        /// </summary>
        private static void valueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WidgetContainerControl ucTabTextButton = (WidgetContainerControl)d;
            if (ucTabTextButton.ShowUC == null)
            {
                ucTabTextButton.ShowUCVisibility = Visibility.Collapsed;
                ucTabTextButton.ShowTextVisibility = Visibility.Visible;
            }
            else
            {
                ucTabTextButton.ShowUCVisibility = Visibility.Visible;
                ucTabTextButton.ShowTextVisibility = Visibility.Collapsed;
            }
        }
    }
}
