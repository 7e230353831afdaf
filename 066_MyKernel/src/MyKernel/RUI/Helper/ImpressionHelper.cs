/*
 * Prints a visual element across several pages by tiling it. The user first picks a printer, and
 * cancelling stops there. A paginator then shifts the element under each page in turn and prints
 * it. The element's original render transform is put back afterwards, even on failure.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MyKernel.RUI.Helper;

public static class ImpressionHelper
{
	private sealed class ZoomPaginator : DocumentPaginator
	{
		private readonly FrameworkElement element;

		private readonly int rowCount;

		private readonly int columnCount;

		private Size pageSize;

		public override bool IsPageCountValid => true;

		public override int PageCount => rowCount * columnCount;

		public override IDocumentPaginatorSource Source => null;

		public override Size PageSize
		{
			get
			{
				return pageSize;
			}
			set
			{
				pageSize = value;
			}
		}

		public ZoomPaginator(FrameworkElement element, double zoom, Size printableSize)
		{
			this.element = element;
			PageSize = printableSize;
			// Page counts are rounded up so partial tiles still print. For example, height 2000,
			// zoom 1.5 and printable height 700 give 3000/700 ≈ 4.3, so 5 rows. The zoom only
			// feeds these counts.
			rowCount = (int)Math.Ceiling(this.element.ActualHeight * zoom / printableSize.Height);
			columnCount = (int)Math.Ceiling(this.element.ActualWidth * zoom / printableSize.Width);
		}

		public override DocumentPage GetPage(int pageNumber)
		{
			// Pages run row by row: with 3 columns, page 5 is row 1, column 2. The +25 offsets
			// match the 25-point margin left by the 50 taken off each printable dimension in
			// Imprimer.
			int row = pageNumber / columnCount;
			int column = pageNumber % columnCount;
			((TranslateTransform)element.RenderTransform).X = -PageSize.Width * column + 25.0;
			((TranslateTransform)element.RenderTransform).Y = -PageSize.Height * row + 25.0;
			element.UpdateLayout();
			return new DocumentPage(element);
		}
	}

	public static void Imprimer(FrameworkElement element, double zoom, string description)
	{
		PrintDialog printDialog = new PrintDialog
		{
			PrintTicket = 
			{
				PageOrientation = PageOrientation.Landscape
			}
		};
		if (printDialog.ShowDialog() != true)
		{
			return;
		}
		Transform renderTransform = element.RenderTransform;
		try
		{
			if (element.RenderTransform is not TranslateTransform)
			{
				element.RenderTransform = new TranslateTransform();
			}
			ZoomPaginator paginator = new ZoomPaginator(element, zoom, new Size(printDialog.PrintableAreaWidth - 50.0, printDialog.PrintableAreaHeight - 50.0));
			printDialog.PrintDocument(paginator, description);
		}
		finally
		{
			element.RenderTransform = renderTransform;
			element.UpdateLayout();
		}
	}
}
