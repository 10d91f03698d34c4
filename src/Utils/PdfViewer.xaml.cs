/*
 * Page that displays the PDF at a given path, titled by its file name.
 */
using DralaNor.Views.Shared;

namespace DralaNor.Utils;

public partial class PdfViewer : ELNELORContentPage
{
    public string pdf { get; set; } = null;

    public string title { get; set; } = null;

    public PdfViewer(string path)
    {
        pdf = path;
        // For "docs/guide.pdf" the title becomes "guide.pdf"; a path without '/' is used whole.
        title = path.Split('/').Last();
        BindingContext = this;
        InitializeComponent();
    }
}
