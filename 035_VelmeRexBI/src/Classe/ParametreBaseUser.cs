/*
 * Entity for the "Parameter" table holding one required string Key and one required string Value,
 * with an integer Id that the database generates on insert.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VelmeRex.BI.Classe
{
  [Table("Parameter")]
  public sealed class ParametreBaseUser
  {
    private int _Id;
    private string _Key;
    private string _Value;

    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id
    {
      get => this._Id;
      set => this._Id = value;
    }

    [Required]
    [Column("Key")]
    public string Key
    {
      get => this._Key;
      set => this._Key = value;
    }

    [Required]
    [Column("Value")]
    public string Value
    {
      get => this._Value;
      set => this._Value = value;
    }
  }
}
