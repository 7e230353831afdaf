namespace Extension.API.DTO
{
    /// <summary>
    /// Informations of exception error
    /// </summary>
    public sealed record ErrorInfoDto
    {
        public ErrorInfoDto(string Code, string Message)
        {
            this.Code = Code;
            this.Message = Message;
        }
        /// <summary>
        /// Code message error
        /// </summary>
        public string Code { get; init; }
    
        /// <summary>
        /// Message error
        /// </summary>
        public string Message { get; init; }

        /// <summary>
        /// Positional order must match the constructor, code then message; both are strings, so a
        /// swap compiles and goes unnoticed.
        /// </summary>
        public void Deconstruct(out string Code, out string Message)
        {
            Code = this.Code;
            Message = this.Message;
        }
    }
}
