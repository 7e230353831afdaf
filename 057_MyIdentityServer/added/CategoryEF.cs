// The licence category entity is held by 076 (MyMigrationEntities.Serial); the server's entities name it plainly.
global using CategoryEF = MyMigrationEntities.Serial.CategoryEF;
