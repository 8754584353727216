using System.Collections.Generic;

namespace DataAccessLayer.PowerPointOperations
{
    public interface IPowerPoint
    {
        /// <summary>
        ///  Creates a instance with given full path of the file
        /// </summary>
        /// <param name="filePath">Full path of the file</param>
        /// <returns>Returns whether the file is created or not</returns>
        ReturnType CreateInstance(string filePath);

        /// <summary>
        ///  Adds a new slide to the end of the slides collection of the file
        /// </summary>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType AddSlideToEnd();

        /// <summary>
        ///  Adds a new slide to the given index of the slides collection of the file
        /// </summary>
        /// <param name="index">The insertion index</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType AddSlideToIndex(int index);

        /// <summary>
        /// Copies the slide in the given index to the end of the slides collection of the file
        /// </summary>
        /// <param name="fromIndex">The index of the source slide</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType CopySlideToEnd(int fromIndex);

        /// <summary>
        /// Copies the slide in the given index to the given index of the slides collection of the file
        /// </summary>
        /// <param name="fromIndex">The index of the source slide</param>
        /// <param name="toIndex">The insertion index</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType CopySlideToIndex(int fromIndex, int toIndex);

        /// <summary>
        /// Writes the given data as image to the file
        /// </summary>
        /// <param name="data">Entry data holding the image path, slide index, position and stuff to be written</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType WritePicture(EntryType data);

        /// <summary>
        /// Writes the given data as image to the file using the information given in each of the entry objects inside the list
        /// </summary>
        /// <param name="data">Entry list data holding the image paths, slide indexes, positions and stuff to be written. Each entry can have different specs</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType WritePictures(List<EntryType> data);

        /// <summary>
        /// Writes the given single or multivalue data to the file, means writes a label like "To" or "To" and "2014-12-24"
        /// </summary>
        /// <param name="data">Entry list data holding the label paths, slide indexes, positions and stuff to be written. Each entry can have different specs</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType WriteData(EntryType data);

        /// <summary>
        /// Writes the given single or multivalue data to the file, means writes a label like "To" or "To" and "2014-12-24" using the information given in each of the entry objects inside the list
        /// </summary>
        /// <param name="data">Entry list data holding the label paths, slide indexes, positions and stuff to be written. Each entry can have different specs</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType WriteDataSerial(List<EntryType> data);

        /// <summary>
        /// Removes any shapes (label, picture, etc) from the slide with the given index
        /// </summary>
        /// <param name="slideIndex">Slide's index to remove the slides from</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType RemoveSlideShapes(int slideIndex);

        /// <summary>
        /// Saves and closes the presentation file
        /// </summary>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType SaveAndClose();

        /// <summary>
        /// Saves the presentation file
        /// </summary>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType Save();

        /// <summary>
        /// Saves the presentation file as the specified file name
        /// </summary>
        /// <param name="path">The path to save the file as</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType SaveAs(string path);

        /// <summary>
        /// Saves as and closes the presentation file
        /// </summary>
        /// <param name="path">The path to save the file as</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType SaveAsAndClose(string path);

        /// <summary>
        /// Closes the presentation file
        /// </summary>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType Close();

        /// <summary>
        /// Closes the presentation file
        /// </summary> 
        /// <param name="isSave">Decider on whether to save the changes before close or not</param>
        /// <returns>Returns whether the operation is done or not</returns>
        ReturnType Close(bool isSave);
    }

    public enum ReturnDataType
    {
        success = 0,
        error = 1,
    }

    public enum EntryDataType
    {
        text,
        picture
    } 
}
