/*
 * Wraps a WebAlvetor.WordGlue.Doc object whose type WordGlueUtils finds at run time, created from
 * a file path, and forwards Render and Dispose to it by reflection. Both methods are looked up
 * once in the constructor, Render by its single object parameter.
 */
using System;
using System.Reflection;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class WordGlueDoc : IDisposable
    {
        private readonly object _doc;
        private readonly MethodInfo _Render, _Dispose;

        public WordGlueDoc(string path)
        {
            Type WordGlueDocType = WordGlueUtils.GetWordGlueType("WebAlvetor.WordGlue.Doc");
            _doc = Activator.CreateInstance(WordGlueDocType, new object[] {path});
            _Render = WordGlueDocType.GetMethod("Render", new Type[] {typeof (object)});
            _Dispose = WordGlueDocType.GetMethod("Dispose", new Type[0]);
        }

        public void Render(object doc)
        {
            _Render.Invoke(_doc, new[] {doc});
        }

        public void Dispose()
        {
            _Dispose.Invoke(_doc, new object[0]);
        }
    }
}
