using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AlreRa.Tests")]
