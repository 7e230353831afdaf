// The operation API of the OData driver: an operation (CommandBase)
// runs against the context of a script call (IStreamContext), reading its input item and
// writing output items. Only the members that the driver calls are declared.
namespace ODataProvider {
    internal interface CommandBase {
        void Execute(IStreamContext context);
    }

    internal partial interface IStreamContext {
        /// <summary>The first value of an input attribute.</summary>
        string pp(string name);

        string GetParameter(string name);

        /// <summary>A property of the connection the operation runs for.</summary>
        string GetProperty(string name);

        /// <summary>The value of an input attribute at index, and how many values it has.</summary>
        string hD(string name, int index);

        int pk(string name);

        /// <summary>The input item, the output item being written, and the settings item.</summary>
        DataRow2 pe();

        DataRow2 ph();

        DataRow2 pI();

        DataRow2 GetParameters();

        /// <summary>Sets an attribute of the output item.</summary>
        void hz(string name, string value);

        void SetOutput(string name, string value);

        /// <summary>Pushes the output item as one result row.</summary>
        void pY();

        void EmitRow();

        void EndRow();

        void Finish();

        /// <summary>An object that the caller of the script put in the context (connection, query, parameters).</summary>
        object DV(string name);

        object GetObject(string name);

        object Dr(string name);

        /// <summary>The full path of a file path given to the script.</summary>
        string pz(string path);

        /// <summary>Writes a message of the operation to the log.</summary>
        void La(string title, string message);

        /// <summary>Runs another operation on the input item: for its output rows, or writing into this context.</summary>
        DataRow2[] LV(CommandBase operation, DataRow2 input);

        void LO(CommandBase operation, DataRow2 input);

        void ExecuteOperation(CommandBase operation, DataRow2 input);

        /// <summary>Runs the script at path in this context (EntityProvider's result streams).</summary>
        void Da(string path);
    }
}
