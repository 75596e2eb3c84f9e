/*
 * Models of a complaint: the item shown in the history list, the form data sent to create one, and
 * a picked file held in memory.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace APP_FENROTIA_SignalR.Model
{
	public partial class ReclamationModel : ObservableObject
	{
		public int Id { get; set; }
		public string TicketNumber { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string NumeroAuthorization { get; set; }
		public ReclamationStatus Status { get; set; }
		public DateTime CreatedAt { get; set; }
		public Transaction Transaction { get; set; }

		/// <summary>
		/// The generated IsExpanded property notifies its row, so a list item can open or close on
		/// its own; the other properties raise no change events.
		/// </summary>
		[ObservableProperty]
		private bool isExpanded;
	}

	public class ReclamationDto
	{
		public string Title { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Nullable, so a complaint with no linked transaction or amount stays distinct from id 0
		/// or an amount of zero.
		/// </summary>
		public int? TransactionId { get; set; }
		public string NumeroAuthorization { get; set; }
		public decimal? Montant { get; set; }
		public string NomPrenom { get; set; }
		public string Mail { get; set; }
		public string Ville { get; set; }
		public string Telephone { get; set; }
		public AttachedFile File { get; set; }
	}

	/// <summary>A file picked for a complaint, read into memory.</summary>
	public class AttachedFile(byte[] content, string fileName, string contentType)
	{
		public string FileName { get; } = fileName;
		public string ContentType { get; } = contentType;
		/// <summary>
		/// Length and OpenReadStream both read the same array; each call gives a new stream at
		/// position zero, so the content can be read more than once.
		/// </summary>
		public long Length => content.Length;
		public Stream OpenReadStream() => new MemoryStream(content);
	}
}
