using System.IO;

namespace DataAccess
{
	internal partial class TempFile
	{
		// The entries of the folder as files (Pa's names under the folder), null when it is no folder or cannot be read:
		// ListFormatter lists a directory's entries so.
		public TempFile[] Ps()
		{
			string[] names = Pa();
			if (names == null)
			{
				return null;
			}
			TempFile[] files = new TempFile[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				files[i] = new TempFile(path, names[i]);
			}
			return files;
		}
	}

	internal static class DateFormatterTimes
	{
		// The time in milliseconds since 1970 (V): ListFormatter gives files changed within the last half year the "MMM dd HH:mm" form.
		public static long E(this DateFormatter time) { return time.V(); }
	}

	internal sealed partial class ByteBuffer2
	{
		// Appends the texts formatted in the printf manner with field widths, as ListFormatter's "ls -l" lines ("%s 1 %5s %20s ..."):
		// %s (or %d) takes the next text, %Ns pads it on the left to N characters, %-Ns on the right, %% is a percent sign.
		public void l(string format, params string[] args)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			int next = 0;
			for (int i = 0; i < format.Length; i++)
			{
				if (format[i] != '%' || i + 1 >= format.Length)
				{
					text.Append(format[i]);
					continue;
				}
				if (format[i + 1] == '%')
				{
					text.Append('%');
					i++;
					continue;
				}
				int j = i + 1;
				bool left = format[j] == '-';
				if (left)
				{
					j++;
				}
				int width = 0;
				while (j < format.Length && char.IsDigit(format[j]))
				{
					width = width * 10 + (format[j] - '0');
					j++;
				}
				if (j < format.Length && (format[j] == 's' || format[j] == 'd'))
				{
					string value = args[next++] ?? "null";
					text.Append(left ? value.PadRight(width) : value.PadLeft(width));
					i = j;
				}
				else
				{
					text.Append(format[i]);
				}
			}
			x(text.ToString());
		}
	}
}
