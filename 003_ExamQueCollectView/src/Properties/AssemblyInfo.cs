using System.Runtime.CompilerServices;

// The batch text splitting (HtmlEditorHelper) is tested without the WPF views.
[assembly: InternalsVisibleTo("ExamQueCollect.ViewModel.Tests")]
