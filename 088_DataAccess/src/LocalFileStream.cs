using System.IO;

namespace DataAccess {
// Stream that writes received data into a local file
// This class is only used internally by the server
internal sealed class LocalFileStream : DataStream {
  // the object for the receiving stream
  FileWriter2 file = null;

  //constructor
  public LocalFileStream(string b, bool d) {
    // When d is false, an existing file is deleted and recreated empty. When d is true, an
    // existing file is kept and opened for writing.
    TempFile e = new TempFile(b);

    if (e.w() == false) {
      // local file doesn't exist
      if (e.Ph() == true) {
        // Local file successfully made.
        file = new FileWriter2(b, "rw");
      }
      else {
        // Couldn't make local file.
        throw new IOException("Failed to create file.");
      }
    }
    else {
      // local file already exists
      if (d == false) {
        // delete the old local file
        if (e.M() == true) {
          // Successfully deleted old file.
          if (e.Ph() == true) {
            // Successfully created a new file.
            file = new FileWriter2(b, "rw");
          }
          else {
            // Couldn't make local file.
            throw new IOException("Failed to create file.");
          }
        }
        else {
          // Couldn't delete old file.
          throw new IOException("Failed to delete old file.");
        }
      }
      else {
        // keep the old file and open it for writing
        file = new FileWriter2(b, "rw");
        SetPosition(GetPosition());
      }
    }
  }

  // Writes a single byte into the receiving stream
  public override void WriteByte(int b) {
    Write(new byte[]{(byte)(b & 0xff)}, 0, 1);
  }

  // Write number of bytes specified by offset and length from a byte array
  public override void Write(byte[] b, int d, int e) {
    // Writing after Close throws instead of being silently ignored.
    if (file == null) {
      throw new IOException("The file is closed.");
    }
    file.x(b, d, e);
  }

  // Close the receiving file stream.
  public override void Close() {
    if (file != null) {
      file.T();
      file = null;
    }
  }

  // Moves the file pointer of the local file
  public void SetPosition(long b) {
    if (file == null) {
      throw new IOException("The file is closed.");
    }
    file.g(b);
  }

  public long GetPosition() {
    if (file == null) {
      throw new IOException("The file is closed.");
    }
    return file.D();
  }
}

}
