using Microsoft.Maui.Handlers;

namespace BadgerNotes
{
    /* Add Custom Renderers for various elements of the UI */
    public static class CustomRendererService
    {
        public static void ConfigureCustomRenderers()
        {
            ConfigureBorderLessEntry();
            ConfigureBorderlessEditor();
            ConfigureCustomScrollView();            
        }

        private static void ConfigureBorderLessEntry()
        {
            // The key names this mapping step, which runs after the handler's existing steps for
            // every entry.
            EntryHandler.Mapper.AppendToMapping("BorderlessEntry", (handler, view) =>
            {
            });
        }

        private static void ConfigureBorderlessEditor()
        {
            EditorHandler.Mapper.AppendToMapping("BorderlessEditor", (handler, view) =>
            {
#if ANDROID
                // The null check keeps Length from being read on missing text. Only views of this
                // type get the cursor move.
                if (view is Priderel.Shared.Mobile.Framework.CustomControls.BorderlessEntry && handler.PlatformView.Text != null)
                {
                    // Start and end are both the text length, so the selection collapses to a
                    // cursor after the last character. With "abc", both are 3.
                    handler.PlatformView.SetSelection(handler.PlatformView.Text.Length, handler.PlatformView.Text.Length);
                }
#endif
            });
        }

        private static void ConfigureCustomScrollView()
        {
            Microsoft.Maui.Handlers.ScrollViewHandler.Mapper.AppendToMapping("CustomScrollView", (handler, view) =>
            {
                
            });
        }
    }
}
