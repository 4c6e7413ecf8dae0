using System;
using System.Collections.Generic;

using WebAlvetor.ABCpdf7.Internal.XpsWriter.Markup;

namespace WebAlvetor.ABCpdf7.Internal.XpsWriter
{
    /// <summary>
    /// Keeps the clip, fill and stroke state for nested save points. Each positions stack holds one
    /// counter per open Save, counting the items pushed since that Save so Restore can pop exactly
    /// that many.
    /// </summary>
    class XpsGraphicsStack
    {
        #region Stacks
        private Stack<Canvas> _clipStack = new Stack<Canvas>(); 
        private Stack<int> _clipStackPositions = new Stack<int>(); 
        private Stack<SolidColorBrush> _fillStack = new Stack<SolidColorBrush>(); 
        private Stack<int> _fillStackPositions = new Stack<int>(); 
        private Stack<SolidColorBrush> _strokeStack = new Stack<SolidColorBrush>(); 
        private Stack<int> _strokeStackPositions = new Stack<int>(); 
        #endregion

        #region Public Methods
        /// <summary>
        /// Invoked when all the content has been emitted in order to close out the stack
        /// of not-so-graphics stuff that we've been building off to the side
        /// </summary>
        /// <returns>Returns the final clip, if one exists</returns>
        public Canvas FinalRestore()
        {
            // Closes the innermost save point, then drops any clips still open and returns the
            // bottom-most one, which is the root of the nested clip tree.
            Canvas restoredClip = Restore();
            return restoredClip ?? EmptyClipStack();
        }

        /// <summary>
        /// Pops every remaining clip off the stack
        /// </summary>
        /// <returns>The bottom-most clip, if one exists</returns>
        private Canvas EmptyClipStack()
        {
            Canvas lastClip = null;
            while (_clipStack.Count > 0)
            {
                lastClip = _clipStack.Pop();
            }
            return lastClip;
        }

        /// <summary>
        /// Adds a save point for now-graphics state e.g. clip stack currently
        /// </summary>
        public void Save()
        {
            // Every Save must be matched by one Restore. Restore with no open save point throws
            // from Stack.Pop.
            _clipStackPositions.Push(0);
            _fillStackPositions.Push(0);
            _strokeStackPositions.Push(0);
        }

        /// <summary>
        /// Pops the current save point for not-so-graphics state
        /// </summary>
        /// <returns>The clip at this restore point - may be null</returns>
        public Canvas Restore()
        {
            // We need to rip out any color save points first
            int currentFillSavePoint = _fillStackPositions.Pop();
            while (currentFillSavePoint-- > 0)
            {
                _fillStack.Pop();
            }
            
            int currentStrokeSavePoint = _strokeStackPositions.Pop();
            while (currentStrokeSavePoint-- > 0)
            {
                _strokeStack.Pop();
            }

            // It appears the save point we're restoring to should be before setting the
            // clip, so we need to pop everything all the 'new' Clips until we get to the 'save'
            // point count, then pop one more so we're to the correct clip
            int currentClipSavePoint = _clipStackPositions.Pop();
            // A clip is returned only when this restore empties the clip stack, so the caller gets
            // the outermost clip exactly once. Otherwise the result is null.
            if (currentClipSavePoint > 0)
            {
                Canvas finalClip = null;
                while (currentClipSavePoint-- > 0)
                {
                    finalClip = _clipStack.Pop();
                }
                if (_clipStack.Count == 0)
                {
                    return finalClip;
                }
            }

            return null;
        }

        /// <summary>
        /// Records a new Clip Canvas for multiple usages e.g. fill, stroke, text
        /// </summary>
        /// <param name="clip"></param>
        public void NewClip(Canvas clip)
        {
            if (_clipStackPositions.Count > 0)
            {
                if (_clipStack.Count > 0)
                {
                    // A new clip is nested inside the current clip's elements, so the clip
                    // canvases form a tree rooted at the bottom of the stack.
                    _clipStack.Peek().Elements.Add(clip);
                }

                _clipStack.Push(clip);
                // We need to add one onto the number of stored positions for 'current' line
                int count = _clipStackPositions.Pop();
                _clipStackPositions.Push(count += 1);
            }
            else
            {
                throw new InvalidOperationException("Received new clip but no stack prepared");
            }
        }

        /// <summary>
        /// Records a new Color code for Fill lookup
        /// </summary>
        /// <param name="color"></param>
        public void NewFillBrush(SolidColorBrush color)
        {
            if (_fillStackPositions.Count > 0)
            {
                _fillStack.Push(color);
                // We need to add one onto the number of stored positions for 'current' line
                int count = _fillStackPositions.Pop();
                _fillStackPositions.Push(count += 1);
            }
            else
            {
                throw new InvalidOperationException("Received new fill color but no stack prepared");
            }
        }

        /// <summary>
        /// Records a new Color code for Stroke lookup
        /// </summary>
        /// <param name="color"></param>
        public void NewStrokeBrush(SolidColorBrush color)
        {
            if (_strokeStackPositions.Count > 0)
            {
                _strokeStack.Push(color);
                // We need to add one onto the number of stored positions for 'current' line
                int count = _strokeStackPositions.Pop();
                _strokeStackPositions.Push(count += 1);
            }
            else
            {
                throw new InvalidOperationException("Received new fill color but no stack prepared");
            }
        }
        #endregion

        #region Properties
        public Canvas Clip
        {
            get 
            {
                if( _clipStack.Count > 0 )
                {
                    return _clipStack.Peek(); 
                }
                else
                {
                    return null;
                }
            }
        }

        public SolidColorBrush Fill
        {
            get 
            {
                if (_fillStack.Count > 0)
                {
                    return _fillStack.Peek();
                }
                else
                {
                    // With no brush set, each call returns a new black brush, so callers never
                    // share one default instance.
                    return new SolidColorBrush(System.Drawing.Color.Black);
                }
            }
        }

        public SolidColorBrush Stroke
        {
            get
            {
                if (_strokeStack.Count > 0)
                {
                    return _strokeStack.Peek();
                }
                else
                {
                    return new SolidColorBrush(System.Drawing.Color.Black);
                }
            }
        }
        #endregion
    }
}
