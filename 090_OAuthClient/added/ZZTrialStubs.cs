namespace OAuthClient {
}
