/*
 * Extends ListBox to paint every visible row itself into one cached off-screen buffer, leaving the
 * drawing of each row to CustomDrawRow subscribers, and adds long-press and drag-to-reorder input.
 * The mouse handlers, the WM_TOUCH handling and a 550 ms timer share the long-press fields: a
 * press arms the timer, its tick marks the press as fired, and LongPress is raised only on
 * release. A left press records the drag indexes, a 4 px move starts DoDragDrop, and OnDragDrop
 * reports the move through ItemMoved without reordering Items. Handle creation registers the
 * window for touch and blocks gestures, and handle destruction frees the buffer and unregisters
 * touch.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DelayedStartupTool
{
    /// <summary>
    ///     双缓冲列表框 - 内置ListBox注册为Touch窗口，完全禁用Gesture
    ///     使用WM_TOUCH API手动检测长按（550ms + 8px阈值）
    ///     单一画布渲染
    ///     支持拖拽排序
    /// </summary>
    public class DoubleBufferedListBox : ListBox
    {
        // 拖拽检测变量
        private Point dragStartPoint;
        /// <summary>
        /// Index of the row under the last single left press, or -1 when that press hit no row;
        /// OnMouseMove starts a drag only while it names a valid row.
        /// </summary>
        private int dragIndex = -1;
        /// <summary>
        /// Row the drag started from, kept after dragIndex is cleared so that OnDragDrop can read
        /// it as the old index.
        /// </summary>
        private int originalIndex = -1;
        /// <summary>
        /// Row under the pointer during a drag, set by OnDragOver and read by OnDragDrop as the new
        /// index; it is -1 outside a drag.
        /// </summary>
        private int hoverIndex = -1;

        /// <summary>
        /// Movement in either axis, in client pixels, at which a pressed row starts dragging; the
        /// same distance also withdraws a long press that has already fired.
        /// </summary>
        private const int DragThreshold = 4; // 拖拽阈值：4px

        // 长按检测
        private Timer longPressTimer;
        /// <summary>
        /// Client point where the current press began; the move checks measure from here and
        /// LongPress reports this point.
        /// </summary>
        private Point longPressPoint;
        /// <summary>
        /// True from a press until the timer ticks, the pointer moves past the tolerance, or the
        /// press ends.
        /// </summary>
        private bool longPressArmed;
        /// <summary>
        /// Set by the timer tick once a press has been held; the next release raises LongPress and
        /// clears it.
        /// </summary>
        private bool longPressFired;

        private const int LongPressDelay = 550; // 长按延迟：550ms
        /// <summary>
        /// A press is left only when one axis exceeds 8 px, so a move from (10,10) to (18,18) still
        /// holds and a move from (10,10) to (19,10) cancels.
        /// </summary>
        private const int LongPressMoveTolerance = 8; // 移动阈值：8px

        // 缓冲渲染优化：缓存BufferedGraphics实例以避免频繁分配
        private BufferedGraphics cachedBuffer;
        /// <summary>
        /// Client size the cached buffer was allocated for; when ClientSize differs, the buffer is
        /// allocated again.
        /// </summary>
        private Size cachedBufferSize = Size.Empty;

        #region Win32 API

        private const int WM_ERASEBKGND = 0x0014;
        private const int WM_PAINT = 0x000F;

        /// <summary>
        /// Mirrors the Win32 PAINTSTRUCT that BeginPaint fills in; the field order and the 32
        /// reserved bytes match the native layout, so BeginPaint writes within the struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PAINTSTRUCT
        {
            public IntPtr hdc;
            public bool fErase;
            public int rcPaint_left;
            public int rcPaint_top;
            public int rcPaint_right;
            public int rcPaint_bottom;
            public bool fRestore;
            public bool fIncUpdate;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] rgbReserved;
        }

        /// <summary>
        /// Win32 GESTURECONFIG entry for SetGestureConfig: dwWant and dwBlock are bit masks of the
        /// options for the gesture named by dwID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct GESTURECONFIG
        {
            public int dwID;
            public int dwWant;
            public int dwBlock;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT lpPaint);

        [DllImport("user32.dll")]
        private static extern bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT lpPaint);

        /// <summary>
        /// Mask with every option bit set, used as dwBlock so that all gesture options are blocked.
        /// </summary>
        private const int GC_ALLGESTURES = 0xFFFF;
        private const int WM_TOUCH = 0x0240;
        /// <summary>
        /// Bits in TOUCHINPUT.dwFlags; WndProc tests them in the order down, move, up, so an input
        /// with several bits set is handled as the first one that matches.
        /// </summary>
        private const int TOUCHEVENTF_DOWN = 0x0001;
        private const int TOUCHEVENTF_MOVE = 0x0002;
        private const int TOUCHEVENTF_UP = 0x0004;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetGestureConfig(IntPtr hwnd, int dwReserved, int cIDs, [In] GESTURECONFIG[] pGestureConfig, int cbSize);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterTouchWindow(IntPtr hWnd, int ulFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterTouchWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetTouchInputInfo(IntPtr hTouchInput, int cInputs, [In, Out] TOUCHINPUT[] pInputs, int cbSize);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern void CloseTouchInputHandle(IntPtr hTouchInput);

        /// <summary>
        /// Win32 TOUCHINPUT record; x and y are screen coordinates in hundredths of a pixel, which
        /// WndProc divides by 100.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct TOUCHINPUT
        {
            public int x;
            public int y;
            public IntPtr hSource;
            public int dwID;
            public int dwFlags;
            public int dwMask;
            public int dwTime;
            public IntPtr dwExtraInfo;
            public int cxContact;
            public int cyContact;
        }

        /// <summary>
        ///     长按事件
        /// </summary>
        public event EventHandler<LongPressEventArgs> LongPress;

        /// <summary>
        ///     长按事件参数
        /// </summary>
        public class LongPressEventArgs : EventArgs
        {
            /// <summary>
            /// Client point where the press began, not where it was released.
            /// </summary>
            public Point Location { get; }

            public LongPressEventArgs(Point location)
            {
                Location = location;
            }
        }

        #endregion

        /// <summary>
        /// OwnerDrawFixed gives every row the height ItemHeight, and PaintContent relies on that to
        /// place rows; the timer is created stopped and each press starts it.
        /// </summary>
        public DoubleBufferedListBox()
        {
            // 启用双缓冲和自定义绘制
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Applies the new style bits to a window that may already exist.
            UpdateStyles();

            // 启用拖拽
            AllowDrop = true;

            // 初始化列表框
            SelectionMode = SelectionMode.One;
            DrawMode = DrawMode.OwnerDrawFixed;

            // 初始化长按检测Timer
            longPressTimer = new Timer();
            longPressTimer.Interval = LongPressDelay;
            longPressTimer.Tick += LongPressTimer_Tick;
        }

        /// <summary>
        ///     每行绘制回调
        ///     用于绘制选中背景、文字、checkbox等
        /// </summary>
        public event EventHandler<RowPaintEventArgs> CustomDrawRow;

        /// <summary>
        ///     获取或创建缓冲
        ///     避免每次WM_PAINT都重新分配内存
        /// </summary>
        private BufferedGraphics GetOrCreateBuffer(Graphics targetG)
        {
            // 尺寸改变时重新创建缓冲
            if (cachedBuffer == null || cachedBufferSize != ClientSize)
            {
                // The previous buffer is freed before it is replaced, so only one allocation is
                // held at a time.
                cachedBuffer?.Dispose();
                // The buffer covers the whole client rectangle rather than only the update region,
                // because PaintContent redraws every visible row.
                cachedBuffer = BufferedGraphicsManager.Current.Allocate(targetG, ClientRectangle);
                cachedBufferSize = ClientSize;
            }
            return cachedBuffer;
        }
        /// <summary>
        /// Redraws the background and every visible row onto g. Only CustomDrawRow subscribers draw
        /// the rows, so without a subscriber the control shows just the background.
        /// </summary>
        private void PaintContent(Graphics g)
        {
            // Clearing here replaces the background erase that WndProc suppresses.
            g.Clear(BackColor);

            int topIndex = TopIndex;
            // Rounds up so a partly shown last row is still drawn: a client 100 px tall with 16 px
            // rows gives (100 + 15) / 16 = 7 rows.
            int visibleRows = (ClientSize.Height + ItemHeight - 1) / ItemHeight;

            // Stops at the last item when fewer rows remain than fit: with 20 items, TopIndex 15
            // and 7 visible rows, the loop covers rows 15 to 19. An empty list draws no rows.
            for (int i = topIndex; i <= Math.Min(Items.Count - 1, topIndex + visibleRows - 1); i++)
            {
                // Each row is placed from the top edge by its offset from TopIndex and spans the
                // full client width.
                int y = (i - topIndex) * ItemHeight;
                var bounds = new Rectangle(0, y, ClientSize.Width, ItemHeight);

                bool selected = i == SelectedIndex;
                // Focused is true only for the selected row, and only while the control has input
                // focus.
                bool focused = selected && Focused;

                OnCustomDrawRow(new RowPaintEventArgs(g, bounds, i, selected, focused));
            }
        }

        /// <summary>
        /// Handles the background-erase, touch and paint messages itself. Every other message goes
        /// to ListBox, and so does a touch message whose data cannot be read.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // 禁用背景擦除，但保持ListBox正常工作
            if (m.Msg == WM_ERASEBKGND)
            {
                // Returning a non-zero value reports the background as erased, so Windows does not
                // paint it before WM_PAINT; PaintContent clears it instead.
                m.Result = (IntPtr)1;
                return;
            }

            // Handle WM_TOUCH for long press detection
            if (m.Msg == WM_TOUCH)
            {
                // The low word of wParam holds the number of touch points packed into this
                // message.
                int touchCount = (int)(m.WParam.ToInt64() & 0xFFFF);
                if (touchCount > 0)
                {
                    var inputs = new TOUCHINPUT[touchCount];
                    // Reads all touch points in one call; if the call fails, the message falls
                    // through to the base handler.
                    if (GetTouchInputInfo(m.LParam, touchCount, inputs, Marshal.SizeOf(typeof(TOUCHINPUT))))
                    {
                        for (int i = 0; i < touchCount; i++)
                        {
                            var touch = inputs[i];
                            // Touch coordinates are in hundredths of a screen pixel: x = 123456
                            // becomes screen x 1234 before it is converted to client space.
                            Point screenPoint = new Point(touch.x / 100, touch.y / 100);
                            Point clientPoint = PointToClient(screenPoint);

                            if ((touch.dwFlags & TOUCHEVENTF_DOWN) != 0)
                            {
                                // Update selection on touch down
                                int touchIndex = IndexFromPoint(clientPoint);
                                // A touch below the last row gives -1 and leaves the selection
                                // unchanged.
                                if (touchIndex >= 0 && touchIndex < Items.Count)
                                {
                                    SelectedIndex = touchIndex;
                                }

                                // Touch down - start long press detection
                                longPressPoint = clientPoint;
                                longPressArmed = true;
                                longPressFired = false;
                                // Stopping before starting restarts the 550 ms count from this
                                // touch, even if an earlier press left the timer running.
                                longPressTimer.Stop();
                                longPressTimer.Start();
                            }
                            else if ((touch.dwFlags & TOUCHEVENTF_MOVE) != 0)
                            {
                                // Move beyond threshold - cancel long press
                                if (longPressArmed)
                                {
                                    int dx = Math.Abs(clientPoint.X - longPressPoint.X);
                                    int dy = Math.Abs(clientPoint.Y - longPressPoint.Y);
                                    if (dx > LongPressMoveTolerance || dy > LongPressMoveTolerance)
                                    {
                                        longPressArmed = false;
                                        longPressFired = false;
                                        longPressTimer.Stop();
                                    }
                                }
                            }
                            else if ((touch.dwFlags & TOUCHEVENTF_UP) != 0)
                            {
                                // Touch up - fire long press if the timer has elapsed
                                if (longPressFired)
                                {
                                    longPressFired = false;
                                    OnLongPress(new LongPressEventArgs(longPressPoint));
                                }
                                longPressArmed = false;
                                longPressTimer.Stop();
                            }
                        }
                        // The handle is closed and the message reported as handled only after a
                        // successful read, so ListBox does not see these touch messages.
                        CloseTouchInputHandle(m.LParam);
                        m.Result = IntPtr.Zero;
                        return;
                    }
                }
            }

            // 手动处理WM_PAINT：统一画布渲染
            // 注意：不调用OnPaint()，直接使用BufferedGraphics渲染所有可见行
            if (m.Msg == WM_PAINT)
            {
                // Rows reach subscribers here only through CustomDrawRow, and ListBox's own item
                // drawing is bypassed.
                var ps = new PAINTSTRUCT();
                var hdc = BeginPaint(Handle, ref ps);
                // A zero hdc means BeginPaint failed, and ListBox then handles the message itself.
                if (hdc == IntPtr.Zero)
                {
                    base.WndProc(ref m);
                    return;
                }
                try
                {
                    using (var g = Graphics.FromHdc(hdc))
                    {
                        var ownerG = g;
                        BufferedGraphics buffer = null;

                        // 使用BufferedGraphics创建画布
                        if (ClientSize.Width > 0 && ClientSize.Height > 0)
                        {
                            try
                            {
                                buffer = GetOrCreateBuffer(g);
                            }
                            catch
                            {
                                // 创建缓冲失败则直接使用窗口Graphics
                                buffer = null;
                            }
                        }

                        if (buffer != null)
                        {
                            // Rows are drawn into the off-screen buffer and copied to the window
                            // in one Render call, so the window never shows a half-drawn frame.
                            ownerG = buffer.Graphics;
                        }

                        // 绘制所有可见行
                        PaintContent(ownerG);

                        // 如果成功创建了缓冲，将缓存的图形输出到主DC
                        if (buffer != null)
                        {
                            buffer.Render(g);
                        }
                    }
                }
                finally
                {
                    // EndPaint runs even if a subscriber throws, so every BeginPaint is matched.
                    EndPaint(Handle, ref ps);
                }
                // Zero tells Windows the message was handled; base.WndProc is not called, so
                // ListBox does not paint over the rows.
                m.Result = IntPtr.Zero;
                return;
            }

            base.WndProc(ref m);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // 禁用全部gesture
            try
            {
                // One entry with dwID 0 covers all gestures, and dwWant 0 with every dwBlock bit
                // set leaves none enabled. The return value is not checked, so a refused call
                // leaves gestures as they were.
                var config = new GESTURECONFIG[1];
                config[0].dwID = 0; // GID_ALLGESTURES
                config[0].dwWant = 0;
                config[0].dwBlock = GC_ALLGESTURES;

                SetGestureConfig(
                    Handle,
                    0,
                    1,
                    config,
                    Marshal.SizeOf(typeof(GESTURECONFIG))
                );
            }
            catch
            {
                // 忽略错误
            }

            // 注册Touch窗口
            try
            {
                // Registering makes Windows send WM_TOUCH, which WndProc turns into selection and
                // long-press handling; this runs again each time the handle is created.
                RegisterTouchWindow(Handle, 0);
            }
            catch
            {
                // 忽略错误
            }
        }

        /// <summary>
        /// Runs before base, so Handle still refers to the live window when touch is unregistered.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // 释放缓存的缓冲
            cachedBuffer?.Dispose();
            // Resetting the size makes the next paint allocate a new buffer for the new handle.
            cachedBuffer = null;
            cachedBufferSize = Size.Empty;

            // 取消注册Touch窗口
            try
            {
                UnregisterTouchWindow(Handle);
            }
            catch
            {
                // 忽略错误
            }

            base.OnHandleDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                cachedBuffer?.Dispose();
                cachedBuffer = null;
                // Both buffer releases check for null and then null the field, so the buffer is
                // disposed once, whichever path runs first; the timer is disposed only on explicit
                // disposal.
                longPressTimer?.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // 鼠标长按检测
            if (e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                longPressPoint = e.Location;
                longPressArmed = true;
                longPressFired = false;
                longPressTimer.Stop();
                longPressTimer.Start();

                // 拖拽检测
                dragIndex = IndexFromPoint(e.Location);
                originalIndex = dragIndex;
                hoverIndex = dragIndex;
                dragStartPoint = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // 长按检测：目标移动超过阈值则取消长按
            int deltaX = Math.Abs(e.X - longPressPoint.X);
            int deltaY = Math.Abs(e.Y - longPressPoint.Y);

            // Moving past 8 px before the tick cancels the pending long press: a press at (10,10)
            // moved to (19,10) gives deltaX 9.
            if (longPressArmed && (deltaX > LongPressMoveTolerance || deltaY > LongPressMoveTolerance))
            {
                longPressArmed = false;
                longPressTimer.Stop();
            }

            // 如果已触发长按弹窗，检测移动防止误触发
            if (longPressFired && (deltaX >= DragThreshold || deltaY >= DragThreshold))
            {
                longPressFired = false;
            }

            base.OnMouseMove(e);

            // Only a press that landed on a row can start a drag; a press at (10,10) moved to
            // (13,14) has deltaY 4 and starts one.
            if (dragIndex >= 0 && dragIndex < Items.Count)
            {
                // 4px阈值防止误触发拖拽
                if (deltaX >= DragThreshold || deltaY >= DragThreshold)
                {
                    longPressArmed = false;
                    longPressFired = false;
                    longPressTimer.Stop();

                    // The item is packed under the custom format "ListBoxItem", which this
                    // control's drag handlers test for, and its starting index goes under
                    // "DragIndex".
                    var item = Items[dragIndex];
                    var data = new DataObject("ListBoxItem", item);
                    data.SetData("DragIndex", originalIndex);

                    // dragIndex is cleared first: a mouse move dispatched inside DoDragDrop must not
                    // start a second drag. DoDragDrop blocks until the drop ends; OnDragDrop runs
                    // inside it and reads originalIndex and hoverIndex, cleared afterwards.
                    dragIndex = -1;
                    DoDragDrop(data, DragDropEffects.Move);

                    // Runs after DoDragDrop returns, whether the drop landed here, landed
                    // elsewhere or was cancelled.
                    originalIndex = -1;
                    hoverIndex = -1;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // 长按处理：若已长按则触发长按弹窗
            if (longPressFired)
            {
                longPressFired = false;
                OnLongPress(new LongPressEventArgs(longPressPoint));
            }

            // 若仍armed且未触发长按则取消
            if (longPressArmed)
            {
                longPressArmed = false;
                longPressTimer.Stop();
            }

            base.OnMouseUp(e);
            dragIndex = -1;
            originalIndex = -1;
            hoverIndex = -1;
        }

        /// <summary>
        ///     长按计时器触发：550ms后标记已触发长按
        /// </summary>
        private void LongPressTimer_Tick(object sender, EventArgs e)
        {
            // The timer fires once per press: it is stopped on its first tick and only the next
            // press restarts it.
            longPressTimer.Stop();
            // A tick that arrives after the press was cancelled does nothing.
            if (!longPressArmed)
            {
                return;
            }

            longPressArmed = false;
            // Only marks the press; the release handlers raise the event.
            longPressFired = true;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (e.Data.GetDataPresent("ListBoxItem"))
            {
                e.Effect = DragDropEffects.Move;

                // e.X and e.Y are screen coordinates, so they are converted before hit-testing.
                var mousePos = PointToClient(new Point(e.X, e.Y));
                int dropIndex = IndexFromPoint(mousePos);
                if (dropIndex < 0)
                {
                    // Off the rows, a point above the top maps to row 0 and any other point to the
                    // last row: with 5 items, a pointer below the last row gives 4. An empty list
                    // gives -1.
                    dropIndex = mousePos.Y < 0 ? 0 : Items.Count - 1;
                }
                // Only the index is stored; no insertion mark is drawn.
                hoverIndex = dropIndex;
            }
            else
            {
                // Data in other formats goes to ListBox's default handling.
                base.OnDragOver(e);
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            if (e.Data.GetDataPresent("ListBoxItem"))
            {
                // Setting Move on entry allows the drop from the moment the pointer enters the
                // control.
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                base.OnDragEnter(e);
            }
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent("ListBoxItem"))
            {
                // The old index comes from this control's own field rather than from the
                // "DragIndex" data, so only a drag this control started supplies an old index.
                int oldIndex = originalIndex;
                int newIndex = hoverIndex;
                // A drop that never passed through OnDragOver falls back to the last row.
                if (newIndex < 0)
                {
                    newIndex = Items.Count - 1;
                }

                // Dropping a row on itself, or a drop with no known source row, raises nothing.
                // Dragging row 1 onto row 3 reports (1, 3), and Items is left unchanged for the
                // subscriber to reorder.
                if (oldIndex >= 0 && newIndex >= 0 && oldIndex != newIndex)
                {
                    ItemMoved?.Invoke(this, new ItemMovedEventArgs(oldIndex, newIndex));
                }

                dragIndex = -1;
                originalIndex = -1;
                hoverIndex = -1;
            }
            else
            {
                base.OnDragDrop(e);
            }
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            // Move drags show the system cursors; for any other effect, UseDefaultCursors is left
            // as it was.
            if (e.Effect == DragDropEffects.Move)
            {
                e.UseDefaultCursors = true;
            }
            base.OnGiveFeedback(e);
        }

        public event EventHandler<ItemMovedEventArgs> ItemMoved;

        /// <summary>
        ///     OnLongPress虚方法：允许派生类重写长按处理
        /// </summary>
        protected virtual void OnLongPress(LongPressEventArgs e)
        {
            LongPress?.Invoke(this, e);
        }

        /// <summary>
        ///     每行绘制事件参数
        /// </summary>
        public class RowPaintEventArgs : EventArgs
        {
            /// <summary>
            /// Either the off-screen buffer's Graphics or, when no buffer could be made, the
            /// window's paint Graphics, which is disposed when the paint pass ends.
            /// </summary>
            public Graphics Graphics { get; }
            /// <summary>
            /// Full-width row rectangle in client coordinates, ItemHeight tall.
            /// </summary>
            public Rectangle Bounds { get; }
            public int Index { get; }
            public bool Selected { get; }
            public bool Focused { get; }

            public RowPaintEventArgs(Graphics g, Rectangle bounds, int index, bool selected, bool focused)
            {
                Graphics = g;
                Bounds = bounds;
                Index = index;
                Selected = selected;
                Focused = focused;
            }
        }

        /// <summary>
        ///     触发自定义行绘制回调
        /// </summary>
        protected virtual void OnCustomDrawRow(RowPaintEventArgs e)
        {
            CustomDrawRow?.Invoke(this, e);
        }
    }

    /// <summary>
    ///     列表项移动事件参数
    /// </summary>
    public class ItemMovedEventArgs : EventArgs
    {
        /// <summary>
        /// Positions in Items before the move: OldIndex is the row where the drag began and
        /// NewIndex the row it was dropped on.
        /// </summary>
        public int OldIndex { get; }
        public int NewIndex { get; }

        public ItemMovedEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }
    }
}
