/*
 * Drives one PowerPoint application and one open presentation through NetOffice. It can insert and
 * copy slides, place text boxes and pictures, clear a slide's shapes, save, and close. Most
 * operations report failure by returning a ReturnType with an error and a message rather than
 * throwing. CreateInstance has to run first, because every single-item operation checks the two
 * private properties it sets and returns an error while either is null. The batch writers stop at
 * the first failing entry and return its result. Close, SaveAndClose and SaveAsAndClose all go
 * through Close(bool), which drops both references, so CreateInstance must run again before
 * further use.
 */
using NetOffice.PowerPointApi.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccessLayer.PowerPointOperations
{
    public class NetOfficeOperations : IPowerPoint
    {
        /// <summary>
        /// Set by CreateInstance. Cleared by Close(bool), and also cleared after a failed open.
        /// Both must be non-null for any slide, shape or save operation to proceed.
        /// </summary>
        private NetOffice.PowerPointApi.Application _application { get; set; }
        private NetOffice.PowerPointApi.Presentation _presentation { get; set; }

        /// <summary>
        /// Starts a new PowerPoint process with alerts suppressed and macros force-disabled. It
        /// then opens filePath editable and without a window; in the PowerPoint Open call, the
        /// three false arguments are ReadOnly, Untitled and WithWindow.
        /// </summary>
        public ReturnType CreateInstance(string filePath)
        {
            _application = new NetOffice.PowerPointApi.Application();
            _application.DisplayAlerts = NetOffice.PowerPointApi.Enums.PpAlertLevel.ppAlertsNone;
            _application.AutomationSecurity = NetOffice.OfficeApi.Enums.MsoAutomationSecurity.msoAutomationSecurityForceDisable;
            try
            {
                _presentation = _application.Presentations.Open(filePath, false, false, false);
                return new ReturnType { _return = ReturnDataType.success };
            }
            catch (Exception ex)
            {
                // If the open fails, the fresh application is quit and released so that no
                // PowerPoint process stays behind. The returned message puts the exception text
                // first, followed by a fixed note.
                _application.Quit();
                _application = null;
                string message = "Exception: " + ex.Message + Environment.NewLine + "Özel mesaj: Sunum dosyası açılamadı. Lütfen tekrar deneyiniz";
                return new ReturnType { _message = message, _return = ReturnDataType.error };
            }

        }
        public ReturnType AddSlideToEnd()
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    // Slide numbers are 1-based, so Count + 1 appends: with 3 slides the new slide
                    // becomes slide 4. It uses the slide master's first custom layout.
                    _presentation.Slides.AddSlide(_presentation.Slides.Count + 1, _presentation.SlideMaster.CustomLayouts[1]);
                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    return new ReturnType(ex.Message, ReturnDataType.error);
                }
            }

            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
        public ReturnType AddSlideToIndex(int index)
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    // The index follows the same 1-based numbering. An index outside 1 to Count +
                    // 1 fails inside the try and comes back as an error.
                    _presentation.Slides.AddSlide(index, _presentation.SlideMaster.CustomLayouts[1]);
                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    return new ReturnType(ex.Message, ReturnDataType.error);
                }
            }
            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
        public ReturnType CopySlideToEnd(int fromIndex)
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    // The copy goes through the clipboard, so the clipboard's previous contents
                    // are replaced. Pasting at Count + 1 puts the duplicate after the last slide.
                    _presentation.Slides[fromIndex].Copy();
                    _presentation.Slides.Paste(_presentation.Slides.Count + 1);
                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    // When the exception text contains "See inner ", the message of the inner
                    // exception is used instead. The message is then logged and returned.
                    string message = "Slide kopylanırken bir hata oluştu. Hata mesajı: " + (ex.Message.Contains("See inner ") ? ex.InnerException.Message : ex.Message);
                    Utilities.Logger.LogError(message, true);
                    return new ReturnType(message, ReturnDataType.error);
                }
            }

            else
            {
                Utilities.Logger.LogWarning("Herhangi bir PowerPoint dosyası açılmamışken Slide kopyalanmaya çalışılıyor. İşlem gerçekleştirilemez.", true);
                return new ReturnType("Application instance is null", ReturnDataType.error);
            }
        }
        public ReturnType CopyLastSlideToEnd()
        {
            if (_application != null && _presentation != null)
            {
                // Copies the current last slide to the end; with 5 slides, slide 5 is copied to
                // position 6. If that attempt reports an error, Count is read again and the copy
                // is tried once more, and the second attempt's result is returned as is.
                if (CopySlideToEnd(_presentation.Slides.Count)._return == ReturnDataType.error)
                    return CopySlideToEnd(_presentation.Slides.Count);
                else
                    return new ReturnType();
            }
            else
            {
                Utilities.Logger.LogWarning("Herhangi bir PowerPoint dosyası açılmamışken Slide kopyalanmaya çalışılıyor. İşlem gerçekleştirilemez.", true);
                return new ReturnType("Herhangi bir PowerPoint dosyası açılmamışken Slide kopyalanmaya çalışılıyor. İşlem gerçekleştirilemez.", ReturnDataType.error);
            }
        }
        /// <summary>
        /// fromIndex is resolved before the paste, so it refers to the numbering before the copy is
        /// inserted at toIndex. Both indexes are 1-based.
        /// </summary>
        public ReturnType CopySlideToIndex(int fromIndex, int toIndex)
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    _presentation.Slides[fromIndex].Copy();
                    _presentation.Slides.Paste(toIndex);
                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    return new ReturnType(ex.Message, ReturnDataType.error);
                }
            }
            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
        public ReturnType WritePicture(EntryType data)
        {
            if (_application != null && _presentation != null)
            {
                // Only entries typed as picture are accepted; any other type returns an error
                // without touching the slide.
                if (data._dataType == EntryDataType.picture)
                {
                    try
                    {
                        var shapes = _presentation.Slides[data._slideIndex].Shapes;
                        // The file path is taken from _data.ToString(). LinkToFile is false and
                        // SaveWithDocument is true, so the image is embedded in the presentation
                        // rather than linked. No size is passed here, so the picture first arrives
                        // at the given position.
                        var shape = shapes.AddPicture(data._data.ToString(), NetOffice.OfficeApi.Enums.MsoTriState.msoFalse, NetOffice.OfficeApi.Enums.MsoTriState.msoTrue, data._location.X, data._location.Y);
                        // The aspect ratio is unlocked first so that setting Width does not
                        // rescale Height. Without this, the requested size could not be applied
                        // exactly.
                        shape.LockAspectRatio = NetOffice.OfficeApi.Enums.MsoTriState.msoFalse;
                        shape.Width = data._size.Width;
                        shape.Height = data._size.Height;
                        // The position is written again after resizing, so the shape ends at
                        // _location.
                        shape.Top = data._location.Y;
                        shape.Left = data._location.X;

                        return new ReturnType();
                    }
                    catch (Exception ex)
                    {
                        return new ReturnType(ex.Message, ReturnDataType.error);
                    }
                }

                else
                    return new ReturnType("DataType is not Picture", ReturnDataType.error);
            }
            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
        /// <summary>
        /// Entries are written in list order. The first error is returned, and pictures already
        /// placed stay on their slides. An empty list returns success.
        /// </summary>
        public ReturnType WritePictures(List<EntryType> data)
        {
            foreach (EntryType entry in data)
            {
                ReturnType result = WritePicture(entry);
                if (result._return == ReturnDataType.error)
                    return result;
            }

            return new ReturnType();
        }
        public ReturnType WriteData(EntryType data)
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    // A text entry becomes a horizontal text box with the entry's position, size,
                    // text, font family name and font size. A picture entry is passed on to
                    // WritePicture. Any other type writes nothing and still returns success.
                    if (data._dataType == EntryDataType.text)
                    {
                        var shapes = _presentation.Slides[data._slideIndex].Shapes;
                        var shape = shapes.AddTextbox(NetOffice.OfficeApi.Enums.MsoTextOrientation.msoTextOrientationHorizontal, data._location.X, data._location.Y, data._size.Width, data._size.Height);
                        shape.TextFrame.TextRange.Text = data._data.ToString();
                        shape.TextFrame.TextRange.Font.Name = data._font.FontFamily.Name;
                        shape.TextFrame.TextRange.Font.Size = data._font.Size;
                    }

                    else if (data._dataType == EntryDataType.picture)
                        return WritePicture(data);

                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    return new ReturnType(ex.Message, ReturnDataType.error);
                }
            }
            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
        /// <summary>
        /// Works the same way as WritePictures, but through WriteData, so text and picture entries
        /// can be mixed in one list.
        /// </summary>
        public ReturnType WriteDataSerial(List<EntryType> data)
        {
            foreach (EntryType entry in data)
            {
                ReturnType result = WriteData(entry);
                if (result._return == ReturnDataType.error)
                    return result;
            }

            return new ReturnType();
        }
        public ReturnType RemoveSlideShapes(int slideIndex)
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    var shapes = _presentation.Slides[slideIndex].Shapes;
                    // Shapes are deleted from last to first because each Delete renumbers the
                    // shapes that follow. For example, with 3 shapes, deleting shape 1 moves shape
                    // 2 into slot 1, so a forward loop would skip shapes.
                    for (int i = shapes.Count; i >= 1; i--)
                        shapes[i].Delete();
                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    return new ReturnType(ex.Message, ReturnDataType.error);
                }
            }
            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
        public ReturnType SaveAndClose()
        {
            return Close(true);
        }
        public ReturnType Save()
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    _presentation.Save();
                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    return new ReturnType(ex.Message, ReturnDataType.error);
                }
            }
            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
        public ReturnType SaveAs(string path)
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    // Writes the presentation to path. Errors are returned as an error ReturnType
                    // instead of being thrown.
                    _presentation.SaveAs(path);
                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    return new ReturnType(ex.Message, ReturnDataType.error);
                }
            }
            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
        public ReturnType SaveAsAndClose(string path)
        {
            // Close runs even when SaveAs failed, so the application always quits here. The SaveAs
            // error takes precedence over Close's result.
            ReturnType result = SaveAs(path);
            ReturnType closed = Close(false);
            return result._return == ReturnDataType.error ? result : closed;
        }
        public ReturnType Close()
        {
            // Quits without saving the presentation.
            return Close(false);
        }
        public ReturnType Close(bool isSave)
        {
            if (_application != null && _presentation != null)
            {
                try
                {
                    // Saves only when asked to. The finally block below runs whether or not Save
                    // throws, so a failed save still returns its error but leaves the instance
                    // closed.
                    if (isSave)
                        _presentation.Save();
                    return new ReturnType();
                }
                catch (Exception ex)
                {
                    return new ReturnType(ex.Message, ReturnDataType.error);
                }
                finally
                {
                    // The presentation reference is dropped and the application is quit.
                    // Afterwards every operation returns the null-instance error until
                    // CreateInstance runs again.
                    _presentation = null;
                    _application.Quit();
                    _application = null;
                }
            }
            else
                return new ReturnType("Application instance is null", ReturnDataType.error);
        }
    }
}
