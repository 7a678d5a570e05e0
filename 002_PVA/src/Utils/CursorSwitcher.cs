namespace PVA.Utils
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Temporarily switches the mouse cursor to a new cursor, and then
    /// restores the original cursor when disposed.
    /// </summary>
    internal class CursorSwitcher : IDisposable
    {
        private readonly FrameworkElement _frameworkElement;
        private readonly Cursor _original;

        /// <summary>
        /// Initializes a new instance of the <see cref="CursorSwitcher"/> class.
        /// </summary>
        /// <param name="newCursor">The new cursor.</param>
        public CursorSwitcher(Cursor newCursor)
        {
            _original = Mouse.OverrideCursor;
            Mouse.OverrideCursor = newCursor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CursorSwitcher"/> class.
        /// </summary>
        /// <param name="frameworkElement">The frameworkElement to manipulate the cursor of.</param>
        /// <param name="newCursor">The new cursor.</param>
        public CursorSwitcher(FrameworkElement frameworkElement, Cursor newCursor)
        {
            _frameworkElement = frameworkElement;
            _original = _frameworkElement.Cursor;
            _frameworkElement.Cursor = newCursor;
        }

        #region IDisposable Members
        /// <summary>
        /// Restores whichever cursor the chosen constructor replaced: the element's own cursor or
        /// the global override. Dispose should be called once, in reverse order of nesting.
        /// </summary>
        public void Dispose()
        {
            if (_frameworkElement != null)
                _frameworkElement.Cursor = _original;
            else
                Mouse.OverrideCursor = _original;
        }
        #endregion
    }
}
