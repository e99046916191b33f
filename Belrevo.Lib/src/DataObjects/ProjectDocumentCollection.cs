using System.Collections;

namespace Belrevo.Lib.DataObjects
{
	/// <summary>
	/// The open documents, one of them current.
	/// </summary>
	public class ProjectDocumentCollection : CollectionBase
	{
		private ProjectDocument currentDocument;

		public ProjectDocument this[int idx]
		{
			get { return (ProjectDocument)InnerList[idx]; }
		}

		public ProjectDocument CurrentDocument
		{
			get { return currentDocument; }
		}

		public void Add(ProjectDocument doc)
		{
			InnerList.Add(doc);
		}

		/// <summary>
		/// Adds the document, and makes it the current one of the application when makeCurrent is
		/// set.
		/// </summary>
		public void Add(ProjectDocument doc, bool makeCurrent)
		{
			Add(doc);
			if(makeCurrent)
			{
				currentDocument = doc;
				GlobalApplicationSettings.CurrentDocument = doc;
			}
		}
	}
}
