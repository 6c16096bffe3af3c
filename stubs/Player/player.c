/*
 * STAND-IN for the suite's Player, another program that is not part of this library. It runs
 * no task: it records what it is handed, a line each to standard output and to Player.log in
 * its working folder:
 *   started: <its command line>     (PlayerDotExeNotStarted <message> AANotRestartEvent)
 *   received: <message>             (each message that arrives on its TCP port)
 * It answers each message with "OK", listens on port 8061 unless --port N (first arguments) or
 * FENNORIX_PLAYER_PORT says otherwise, and stops by itself after a minute without messages.
 * It listens on all of this machine's addresses: the library sends to the address its host
 * name resolves to, which under Mono is the machine's interface address, not 127.0.0.1. A connection that closes without data (a probe) is not recorded.
 * Built as the native program Player.exe, so that it is seen as a process named Player.
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define IDLE_MS 60000
#define MESSAGE_END_MS 300

static void record(const char *what, const char *text, size_t length)
{
    FILE *log = fopen("Player.log", "a");
    printf("%s: %.*s\n", what, (int)length, text);
    fflush(stdout);
    if (log) {
        fprintf(log, "%s: %.*s\n", what, (int)length, text);
        fclose(log);
    }
}

/* Reads one message: what arrives until the peer closes or pauses. */
static size_t read_message(int fd, char *buffer, size_t size)
{
    size_t length = 0;
    struct pollfd p = { fd, POLLIN, 0 };
    while (length < size && poll(&p, 1, MESSAGE_END_MS) > 0) {
        ssize_t n = recv(fd, buffer + length, size - length, 0);
        if (n <= 0)
            break;
        length += (size_t)n;
    }
    return length;
}

int main(int argc, char **argv)
{
    int port = 8061, first = 1;
    if (getenv("FENNORIX_PLAYER_PORT"))
        port = atoi(getenv("FENNORIX_PLAYER_PORT"));
    if (argc > 2 && strcmp(argv[1], "--port") == 0) {
        port = atoi(argv[2]);
        first = 3;
    }

    if (first < argc) {
        char line[65536] = "";
        for (int i = first; i < argc; i++) {
            if (i > first)
                strncat(line, " ", sizeof line - strlen(line) - 1);
            strncat(line, argv[i], sizeof line - strlen(line) - 1);
        }
        record("started", line, strlen(line));
    }

    int server = socket(AF_INET, SOCK_STREAM, 0), on = 1;
    struct sockaddr_in address;
    memset(&address, 0, sizeof address);
    address.sin_family = AF_INET;
    address.sin_port = htons((unsigned short)port);
    address.sin_addr.s_addr = htonl(INADDR_ANY);
    setsockopt(server, SOL_SOCKET, SO_REUSEADDR, &on, sizeof on);
    if (bind(server, (struct sockaddr *)&address, sizeof address) != 0 || listen(server, 8) != 0) {
        perror("Player: cannot listen");
        return 1;
    }

    struct pollfd p = { server, POLLIN, 0 };
    static char message[65536];
    while (poll(&p, 1, IDLE_MS) > 0) {
        int client = accept(server, NULL, NULL);
        if (client < 0)
            continue;
        size_t length = read_message(client, message, sizeof message);
        if (length > 0) {
            record("received", message, length);
            send(client, "OK", 2, MSG_NOSIGNAL);
        }
        close(client);
    }
    close(server);
    return 0;
}
