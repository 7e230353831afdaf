namespace ODataProvider
{
  internal interface ILifecycle
  {
    void Initialize();
  }
}
